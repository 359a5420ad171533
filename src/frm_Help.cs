/// <summary>
/// Callback type passing a help TOPIC value.
/// </summary>
public delegate void HelpTopicEventHandler(TOPIC topic);
