/// <summary>
/// Help topics, numbered 0 to 11 in declaration order.
/// </summary>
public enum TOPIC
{
	config_edition,
	db_editor,
	device_selection,
	device_status,
	installation,
	static_editor,
	table_of_content,
	tasks,
	troubleshooting,
	ub_testing,
	pririro,
	uni_overview
}
