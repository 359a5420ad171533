using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using PRIRIRO;
using Xunit;

// Every test class shares the one simulated programmer (and the UI), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The main window started as Program.Main starts it (a real CWorker on the simulated
/// programmer), driven through its menus. Only items that open no modal dialog are clicked.
/// </summary>
public class ShellTests
{
    // Runs body on an STA thread (Windows Forms needs one) and rethrows what it threw.
    internal static void onUi(Action body)
    {
        Exception failure = null;
        var ui = new Thread(() =>
        {
            try { body(); }
            catch (Exception e) { failure = e; }
        });
        ui.SetApartmentState(ApartmentState.STA);
        ui.Start();
        ui.Join();
        if (failure != null)
            throw new Exception("UI thread failed", failure);
    }

    // Runs body with a shown Form1 on a started worker, the simulated programmer freshly reset and
    // message boxes answering Yes/OK; then stops the worker, which closes the window.
    internal static void withMainWindow(Action<Form1, CWorker> body)
    {
        onUi(() =>
        {
            // licence checks, set in the test's own code: the Debug menu is part of the full
            // version, and the product mask decides which devices are offered
            Module1.FULL_VERSION = true;
            typeof(CVersion).GetField("m_productMask", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(CVersion.Instance(), 0x001F00FFu);
            SimProgrammer.Instance.Reset();
            Module1.MessageHook = (text, buttons) => DialogResult.Yes;
            var worker = new CWorker(new CIPC());
            worker.Start();
            var form = new Form1(worker);
            form.Show();
            try
            {
                Assert.True(waitFor(() => form.Text.Contains(" - USB")), "programmer not detected: " + form.Text);
                body(form, worker);
            }
            finally
            {
                // The worker stops first, so what it still runs calls back into a live window;
                // its Exit then closes the window.
                worker.Stop();
                bool closed = waitFor(() => worker.Stopped() && form.IsDisposed);
                Module1.MessageHook = null;
                forgetScreens();
                Assert.True(closed, "worker did not stop and close the window");
            }
        });
    }

    // The catalogue devices outlive the window: drop the closed configuration view's handlers
    // from their channels, so the next window that shows the device subscribes its own.
    private static void forgetScreens()
    {
        foreach (CDevice dev in CVersion.Instance().Devices.Where(d => d.Channel != null))
            foreach (CDevChannel.Config config in new[] { dev.Channel.Align, dev.Channel.Fixed, dev.Channel.Dynamic, dev.Channel.SatCR })
                foreach (DB_DEV_Config cfg in config.cfg ?? new DB_DEV_Config[0])
                {
                    cfg.Handled = false;
                    foreach (string e in new[] { "ConfigChanged", "MapChanged", "StandardChanged" })
                        typeof(DB_DEV_Config).GetField(e, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(cfg, null);
                }
    }

    internal static bool waitFor(Func<bool> condition)
    {
        for (int i = 0; i < 200 && !condition(); i++)
        {
            pump(50);
        }
        return condition();
    }

    internal static void pump(int ms)
    {
        DateTime end = DateTime.Now.AddMilliseconds(ms);
        while (DateTime.Now < end)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    private static void click(Form1 form, params string[] path)
    {
        ToolStripItemCollection items = form.MainMenuStrip.Items;
        ToolStripMenuItem item = null;
        foreach (string text in path)
        {
            item = items.OfType<ToolStripMenuItem>().First(i => i.Text == text);
            items = item.DropDownItems;
        }
        item.PerformClick();
        pump(100);
    }

    private static Control find(Form1 form, string name)
    {
        return form.Controls.Find(name, true).Single();
    }

    private static T view<T>(Form1 form) where T : Control
    {
        return form.Controls.OfType<T>().Single();
    }

    [Fact]
    public void MenuItemsReachTheirScreensOneAtATime()
    {
        withMainWindow((form, worker) =>
        {
            // the start view: quick menu and start image, no other view
            Control[] views = { find(form, "panel1"), find(form, "panel3"), find(form, "panel10"),
                view<CTabDevSelect>(form), view<CTabDevConfig>(form), view<CTabProgrammer>(form),
                view<tab_update>(form), view<FrameGenPanel>(form) };
            Assert.True(find(form, "pictureBox3").Visible);
            Assert.Equal(0, views.Count(v => v.Visible));

            var steps = new Tuple<string[], Control>[]
            {
                Tuple.Create(new[] { "Task", "Create" }, views[3]),
                Tuple.Create(new[] { "Task", "Test", "User band" }, views[1]),
                Tuple.Create(new[] { "Task", "Test", "Status" }, views[0]),
                Tuple.Create(new[] { "Debug", "Programmer" }, views[5]),
                Tuple.Create(new[] { "Debug", "Send DSQ" }, views[6]),
                Tuple.Create(new[] { "Debug", "Send DSQ gang" }, views[6]),
                Tuple.Create(new[] { "Debug", "Generate frame" }, views[7]),
                Tuple.Create(new[] { "Debug", "Self test" }, views[2]),
            };
            foreach (var step in steps)
            {
                click(form, step.Item1);
                string name = string.Join(" > ", step.Item1);
                Assert.True(step.Item2.Visible, name);
                Assert.True(views.Count(v => v.Visible) == 1, name + ": several views shown");
            }

            // Read log docks the logger over the window
            click(form, "Task", "Read log");
            Assert.True(view<LoggerForm>(form).Visible);

            // Console opens a separate (modeless) window
            int open = Application.OpenForms.Count;
            click(form, "Debug", "Console");
            Assert.Equal(open + 1, Application.OpenForms.Count);
            Application.OpenForms[open].Close();
        });
    }

    [Fact]
    public void ReadingTheDeviceOpensItsConfigurationAndTheSetupMenuChangesIt()
    {
        withMainWindow((form, worker) =>
        {
            // the quick button does what Task > Edit > Device does
            Button read = form.Controls.Find("btnReadCfg", true).OfType<Button>().Single();
            Assert.True(read.Visible);
            read.PerformClick();
            CTabDevConfig config = view<CTabDevConfig>(form);
            Assert.True(waitFor(() => config.Visible), "configuration view not shown");

            ToolStripMenuItem setup = form.MainMenuStrip.Items.OfType<ToolStripMenuItem>().First(i => i.Text == "Setup");
            Assert.True(setup.Available);
            ToolStripMenuItem mode = setup.DropDownItems.OfType<ToolStripMenuItem>()
                .First(i => i.Available && !i.Checked && (i.Text.StartsWith("Static") || i.Text.StartsWith("Unicable")));
            click(form, "Setup", mode.Text);
            Assert.True(mode.Checked, mode.Text + " not applied");
            Assert.True(config.Visible);
        });
    }

    [Fact]
    public void CreatingAConfigurationStartsFromTheSelectedDevice()
    {
        withMainWindow((form, worker) =>
        {
            ListView list = view<CTabDevSelect>(form).Controls.OfType<ListView>().Single();
            Action create = () =>
            {
                form.Controls.Find("btnCreateCfg", true).OfType<Button>().Single().PerformClick();
                Assert.NotEmpty(list.Items);
                list.Items[0].Selected = true;
                typeof(ListView).GetMethod("OnItemActivate", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(list, new object[] { EventArgs.Empty });
                pump(100);
                Assert.True(view<CTabDevConfig>(form).Visible);
                Assert.False(view<CTabDevSelect>(form).Visible);
            };
            create();
            ToolStripMenuItem setup = form.MainMenuStrip.Items.OfType<ToolStripMenuItem>().First(i => i.Text == "Setup");
            string factoryMode = setup.DropDownItems.OfType<ToolStripMenuItem>().First(i => i.Checked).Text;
            click(form, "Setup", "Static shared");

            // a second Create starts again from the item's factory configuration
            create();
            Assert.Equal(factoryMode, setup.DropDownItems.OfType<ToolStripMenuItem>().First(i => i.Checked).Text);
            Assert.False(setup.DropDownItems.OfType<ToolStripMenuItem>().First(i => i.Text == "Static shared").Checked);
        });
    }

    [Fact]
    public void ChoosingUsbDropsAnActiveMqttLink()
    {
        withMainWindow((form, worker) =>
        {
            var broker = new CMQTTRequest(CRequest.MQTT_CMD.MQTT_CONNECT_BROKER);
            broker.strParam = "localhost";
            worker.IPC.post(broker);
            var connect = new CMQTTRequest(CRequest.MQTT_CMD.MQTT_CONNECT);
            connect.strParam = SimProgrammer.Instance.Name;
            worker.IPC.post(connect);
            Assert.True(waitFor(() => form.Text.Contains(" - MQTT")), form.Text);

            click(form, "Interface", "USB");
            Assert.True(waitFor(() => MqttManager.getActiveUID() == null), "MQTT link still up");
            Assert.True(waitFor(() => form.Text.Contains(" - USB")), form.Text);
        });
    }

    [Fact]
    public void UnpluggingAndPluggingTheProgrammerShowsInTheTitle()
    {
        withMainWindow((form, worker) =>
        {
            try
            {
                SimProgrammer.Instance.unplug();
                Assert.True(waitFor(() => form.Text.EndsWith(" - Not connected")), form.Text);
            }
            finally
            {
                SimProgrammer.Instance.plug();
            }
            Assert.True(waitFor(() => form.Text.Contains(" - USB")), form.Text);
        });
    }
}
