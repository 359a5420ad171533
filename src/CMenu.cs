/*
 * Builds a WinForms MenuStrip of task, setup, interface, debug, view and help menus and turns
 * clicks on them into typed events carrying enum values. The constructor creates every item: task
 * and setup items are subclasses that carry their own ID and share one handler each, while debug,
 * help and view items are told apart by comparing the sender with each field. The host then drives
 * the menu's state. onDeviceChanged rebuilds setup visibility, check marks and input sub-menus
 * from a device and its configuration, onProgrammerDetection enables task items, and
 * onIfaceChanged, enableBT and enableMQTT manage the interface menu. Module1 flags gate which
 * items appear, and onViewClick toggles the advanced flag and replays onDeviceChanged with the
 * cached device.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

public partial class CMenu
{
    /// <summary>
    /// Source of captions, tooltips and the help icon; it must be assigned before any
    /// createTaskItem or createSetupItem call, since both read it.
    /// </summary>
    private CResource m_resource;
    private MenuStrip m_menu;
    /// <summary>
    /// Last device passed to onDeviceChanged, possibly null; onViewClick replays it so
    /// advanced-only items refresh when the mode flips.
    /// </summary>
    private CDevice m_device;

    /// <summary>
    /// Shared click handlers for task and setup items, kept as fields because the item factory
    /// methods attach them; the constructor creates them before building any item, so no item is
    /// built with a null handler.
    /// </summary>
    private EventHandler taskEvHandler;
    private EventHandler setupEvHandler;
    
    // ! -- task
    private ToolStripMenuItem menuItem_task;
    private ToolStripMenuItem menuItem_task_create;
    private ToolStripMenuItem menuItem_task_edit;
    private ToolStripMenuItem menuItem_task_edit_file;
    private ToolStripMenuItem menuItem_task_edit_device;
    private ToolStripMenuItem menuItem_task_edit_eeprom;
    private ToolStripMenuItem menuItem_task_test;
    private ToolStripMenuItem menuItem_task_test_comm;
    private ToolStripMenuItem menuItem_task_test_ub;
    private ToolStripMenuItem menuItem_task_test_status;
    private ToolStripMenuItem menuItem_task_restore;
    private ToolStripMenuItem menuItem_task_update;
    private ToolStripMenuItem menuItem_task_dlnb;
    /// <summary>
    /// These two items sit after the second separator of the task menu and, like most task items,
    /// are enabled only while onProgrammerDetection reports a programmer.
    /// </summary>
    private ToolStripMenuItem menuItem_task_reboot_PRIRIRO;
    private ToolStripMenuItem menuItem_task_reset_PRIRIRO;
    private ToolStripMenuItem menuItem_task_read_log;

    // ! -- setup
    private ToolStripMenuItem menuItem_setup;
    /// <summary>
    /// Mode items are shown and checked per device in onDeviceChanged; their state from
    /// construction lasts only until the first device arrives.
    /// </summary>
    private ToolStripMenuItem menuItem_setup_mode_unicable;
    private ToolStripMenuItem menuItem_setup_mode_unicable_independent;
    private ToolStripMenuItem menuItem_setup_mode_unicable_shared;
    private ToolStripMenuItem menuItem_setup_mode_unicable_legacy;
    private ToolStripMenuItem menuItem_setup_mode_static;
    private ToolStripMenuItem menuItem_setup_mode_static_independent;
    private ToolStripMenuItem menuItem_setup_mode_static_shared;
    /// <summary>
    /// Separator above the input items; onDeviceChanged recomputes its visibility from chain and
    /// wideband support and forces it on for switch devices.
    /// </summary>
    private ToolStripSeparator menu_toolStripSeparator_setup_input;
    private ToolStripMenuItem menuItem_setup_input_quattro;
    private ToolStripMenuItem menuItem_setup_input_quattro_ABCD;
    private ToolStripMenuItem menuItem_setup_input_quattro_A;
    private ToolStripMenuItem menuItem_setup_input_quattro_B;
    private ToolStripMenuItem menuItem_setup_input_quattro_C;
    private ToolStripMenuItem menuItem_setup_input_quattro_D;
    private ToolStripMenuItem menuItem_setup_input_wideband;
    private ToolStripMenuItem menuItem_setup_input_wideband_ABCD;
    private ToolStripMenuItem menuItem_setup_input_wideband_AB;
    private ToolStripMenuItem menuItem_setup_input_wideband_CD;
    private ToolStripMenuItem menuItem_setup_input_hybrid;
    /// <summary>
    /// Wideband choices offered to switch devices: the shared ABCD item followed by single-port A
    /// to D items; onDeviceChanged adds the array to the wideband drop-down and inserts a separator
    /// after the first entry.
    /// </summary>
    private ToolStripMenuItem[] lnbWidebandItems;
    /// <summary>
    /// Built directly as SetupMenuItem with fixed English captions rather than through
    /// createSetupItem, so no resource lookup or tooltip applies to it.
    /// </summary>
    private ToolStripMenuItem menu_item_setup_LOF;
    private ToolStripMenuItem menu_item_setup_InputPorts;
    private ToolStripMenuItem menuItem_setup_legacy;
    private ToolStripMenuItem menuItem_setup_remap;
    private ToolStripMenuItem menuItem_setup_dlnb;
    private ToolStripSeparator menu_toolStripSeparator_setup_gain;
    private ToolStripMenuItem menuItem_setup_gain;

    // -- interface
    private ToolStripMenuItem menuItem_interface;
    private ToolStripMenuItem menuItem_interface_usb;
    private ToolStripMenuItem menuItem_interface_bt;
    private ToolStripMenuItem menuItem_interface_mqtt;

    // ! -- debug
    private ToolStripMenuItem menuItem_debug;
    private ToolStripMenuItem menuItem_debug_console;
    private ToolStripMenuItem menuItem_debug_sniffer;
    private ToolStripMenuItem menuItem_debug_programmer;
    private ToolStripMenuItem menuItem_debug_dsq;
    private ToolStripMenuItem menuItem_debug_dsq_gang;
    private ToolStripMenuItem menuItem_debug_store_dsq;
    private ToolStripMenuItem menuItem_debug_script;
    private ToolStripMenuItem menuItem_debug_test;
    private ToolStripMenuItem menuItem_debug_frames;
    private ToolStripMenuItem menuItem_debug_selftest;
    private ToolStripMenuItem menuItem_debug_dump_cfg;
    private ToolStripMenuItem menuItem_debug_update_folder;

    // ! -- view
    private ToolStripMenuItem menuItem_view;
    private ToolStripMenuItem menuItem_viewAdvMode;

    // ! -- help
    private ToolStripMenuItem menuItem_help;
    private ToolStripMenuItem menuItem_help_help;
    private ToolStripMenuItem menuItem_help_about;
    // ! -- beta test MENU_XX
    private ToolStripMenuItem menuItem_help_register;
    
    /// <summary>
    /// Raised from the click handlers with null-conditional invocation, so a click with no
    /// subscriber does nothing.
    /// </summary>
    public event TaskItemClickedEventHandler TaskItemClicked;
    public event HelpItemClickedEventHandler HelpItemClicked;
    public event SetupItemClickedEventHandler SetupItemClicked;
    public event ViewItemClickedEventHandler ViewItemClicked;
    public event DebugItemClickedEventHandler DebugItemClicked;
    /// <summary>
    /// Unlike the other events, it also passes the ToolStripMenuItem itself, so a subscriber can
    /// read or change that item's check state.
    /// </summary>
    public event BTItemClickedEventHandler IfaceItemClicked;

    public delegate void TaskItemClickedEventHandler(TASK task);
    public delegate void HelpItemClickedEventHandler(HELP help);
    public delegate void SetupItemClickedEventHandler(SETUP setup);
    public delegate void DebugItemClickedEventHandler(DEBUG debug);
    public delegate void ViewItemClickedEventHandler(VIEW viewItem);
    public delegate void BTItemClickedEventHandler(IFACE iface, ToolStripMenuItem menuItem);

    /// <summary>
    /// TASK values reach subscribers through the taskID each TaskMenuItem is built with in
    /// createTaskItem.
    /// </summary>
    public enum TASK
    {
        CREATE, // create a firmware for a given device
        EDIT_FILE, // edit a firmware file
        EDIT_DEVICE, // edit a device configuration firmware
        EDIT_PROGRAMMER, // edit the device eeprom configuration
        TEST_COMMUNICATION,
        TEST_USERBAND, // test a firmware connecting it to a real userband decoder
        DEVICE_STATUS, // test if device works as expected
        DEVICE_DEFAULT, // restore the default configuration settings
        DEVICE_UPDATE, // upload a firmware
        DEVICE_DLNB, // reads about existing devices on the satcom output ports
        DEVICE_READ_LOG, // reads diags from programmer
        RESTART_PROGRAMMER, // force to exit pririro task
        PROGRAMMER_DEFAULT, // restore the eeprom default in the programmer
    }

    public enum HELP
    {
        ABOUT,
        REGISTER, // ! -- beta test MENU_XX
        F1
    }

    /// <summary>
    /// Member order matters. createSetupItem picks the resource-name prefix by comparing against
    /// STATIC_LEGACY and HYBRID: members up to STATIC_LEGACY get MODE_, members up to HYBRID get
    /// INPUT_, and later ones get none. A member inserted into the wrong group changes which
    /// resource name is parsed.
    /// </summary>
    public enum SETUP
    {
        UNICABLE,
        UNICABLE_INDEPENDENT,
        UNICABLE_SHARED,
        UNICABLE_LEGACY,

        STATIC,
        STATIC_INDEPENDENT,
        STATIC_SHARED,
        STATIC_LEGACY,

        QUATTRO,
        QUATTRO_ABCD,
        QUATTRO_A,
        QUATTRO_B,
        QUATTRO_C,
        QUATTRO_D,

        WIDEBAND,
        WIDEBAND_A,
        WIDEBAND_B,
        WIDEBAND_C,
        WIDEBAND_D,
        WIDEBAND_ABCD,
        WIDEBAND_AB,
        WIDEBAND_CD,

        HYBRID,

        LOF,
        INPUT_PORTS_MAP,

        LEGACY,
        REMAP,
        DLNB,
        GAIN
    }

    /// <summary>
    /// onDebugClick picks DEBUG values by which item raised the click, not by position, so
    /// reordering this enum does not change the mapping.
    /// </summary>
    public enum DEBUG
    {
        // debug

        CONSOLE,
        SNIFFER,
        PROGRAMMER,
        DSQ_FILE_SINGLE,
        DSQ_FILE_GANG,
        STORE_DSQ_FILE,
        SCRIPT_SUMMARY,
        SCRIPT_FILE,
        FRAME_GENERATOR,
        SELFTEST,
        DUMP_CONFIG,
        UPDATE_FOLDER
    }

    /// <summary>
    /// ADVANCED_MODE is raised only after a toggle made while a device is known.
    /// </summary>
    public enum VIEW
    {
        // view
        ADVANCED_MODE,

    }

    /// <summary>
    /// Builds every item, assembles the drop-down trees and appends the six top-level menus to the
    /// strip. Visibility is set from Module1 flags at build time. The setup and interface menus
    /// start hidden until a device or a non-USB interface is reported.
    /// </summary>
    public
    CMenu(CResource resource, MenuStrip menu)
    {
        // store resource handle

        m_resource = resource;
        m_menu = menu;

        // create events handlers

        taskEvHandler = new EventHandler(onTaskClick);
        setupEvHandler = new EventHandler(onSetupClick);

        // create task's menu items

        this.menuItem_task = new ToolStripMenuItem(this.m_resource.get(CResource.STRING.MENU_TASK));

        // createTaskItem wraps the item in a TaskMenuItem that carries the TASK value, so
        // onTaskClick can report it without comparing senders.
        this.menuItem_task_create = createTaskItem(TASK.CREATE, CResource.STRING.MENU_TASK_CREATE,
                                                   CResource.STRING.TOOLTIP_MENU_TASK_CREATE);

        this.menuItem_task_edit = new ToolStripMenuItem(this.m_resource.get(CResource.STRING.MENU_TASK_EDIT));
        this.menuItem_task_edit_file = createTaskItem(TASK.EDIT_FILE, CResource.STRING.MENU_TASK_EDIT_FILE,
                                                     CResource.STRING.TOOLTIP_MENU_TASK_EDIT_FILE);
        this.menuItem_task_edit_device = createTaskItem(TASK.EDIT_DEVICE, CResource.STRING.MENU_TASK_EDIT_DEVICE,
                                                       CResource.STRING.TOOLTIP_MENU_TASK_EDIT_DEVICE);
        this.menuItem_task_edit_eeprom = createTaskItem(TASK.EDIT_PROGRAMMER, CResource.STRING.MENU_TASK_EDIT_PROGRAMMER,
                                                       CResource.STRING.TOOLTIP_MENU_TASK_EDIT_PROGRAMMER);

        this.menuItem_task_test = new ToolStripMenuItem(this.m_resource.get(CResource.STRING.MENU_TASK_TEST));
        this.menuItem_task_test_comm = createTaskItem(TASK.TEST_COMMUNICATION, CResource.STRING.MENU_TASK_TEST_COMMUNICATION,
                                                     CResource.STRING.TOOLTIP_MENU_TASK_TEST_COMMUNICATION);
        this.menuItem_task_test_ub = createTaskItem(TASK.TEST_USERBAND, CResource.STRING.MENU_TASK_TEST_UB,
                                                   CResource.STRING.TOOLTIP_MENU_TASK_TEST_UB);
        this.menuItem_task_test_status = createTaskItem(TASK.DEVICE_STATUS, CResource.STRING.MENU_TASK_TEST_STATUS,
                                                       CResource.STRING.TOOLTIP_MENU_TASK_TEST_STATUS);

        this.menuItem_task_restore = createTaskItem(TASK.DEVICE_DEFAULT, CResource.STRING.MENU_TASK_RESTORE,
                                                   CResource.STRING.TOOLTIP_MENU_TASK_RESTORE);
        this.menuItem_task_update = createTaskItem(TASK.DEVICE_UPDATE, CResource.STRING.MENU_TASK_UPDATE,
                                                  CResource.STRING.TOOLTIP_MENU_TASK_UPDATE);
        this.menuItem_task_dlnb = createTaskItem(TASK.DEVICE_DLNB, CResource.STRING.MENU_TASK_DLNB,
                                                CResource.STRING.TOOLTIP_MENU_TASK_DLNB);
        this.menuItem_task_read_log = createTaskItem(TASK.DEVICE_READ_LOG, CResource.STRING.MENU_TASK_READ_LOG,
                                                    CResource.STRING.TOOLTIP_MENU_TASK_READ_LOG);
        // This item receives CResource.STRING.EMPTY as its tooltip ID; createTaskItem sets a
        // tooltip only for IDs whose underlying value is above zero.
        this.menuItem_task_reboot_PRIRIRO = createTaskItem(TASK.RESTART_PROGRAMMER, CResource.STRING.MENU_TASK_RESTART_PROGRAMMER,
                                                        CResource.STRING.EMPTY);
        this.menuItem_task_reset_PRIRIRO = createTaskItem(TASK.PROGRAMMER_DEFAULT, CResource.STRING.MENU_TASK_RESTORE_PROGRAMMER,
                                                       CResource.STRING.TOOLTIP_MENU_TASK_RESTORE_PROGRAMMER);

        // create setup's menu items

        this.menuItem_setup = new ToolStripMenuItem(this.m_resource.get(CResource.STRING.MENU_SETUP));

        // Each setup item takes its caption and tooltip from resource names derived from its SETUP
        // name in createSetupItem; a missing caption name makes Enum.Parse throw here, during
        // construction.
        this.menuItem_setup_mode_unicable = createSetupItem(SETUP.UNICABLE);
        this.menuItem_setup_mode_unicable_independent = createSetupItem(SETUP.UNICABLE_INDEPENDENT);
        this.menuItem_setup_mode_unicable_shared = createSetupItem(SETUP.UNICABLE_SHARED);
        this.menuItem_setup_mode_unicable_legacy = createSetupItem(SETUP.UNICABLE_LEGACY);

        this.menuItem_setup_mode_static = createSetupItem(SETUP.STATIC);
        this.menuItem_setup_mode_static_independent = createSetupItem(SETUP.STATIC_INDEPENDENT);
        this.menuItem_setup_mode_static_shared = createSetupItem(SETUP.STATIC_SHARED);

        // Kept in a field because onDeviceChanged toggles its visibility.
        this.menu_toolStripSeparator_setup_input = new ToolStripSeparator();

        this.menuItem_setup_input_quattro = createSetupItem(SETUP.QUATTRO);
        this.menuItem_setup_input_quattro_ABCD = createSetupItem(SETUP.QUATTRO_ABCD);
        this.menuItem_setup_input_quattro_A = createSetupItem(SETUP.QUATTRO_A);
        this.menuItem_setup_input_quattro_B = createSetupItem(SETUP.QUATTRO_B);
        this.menuItem_setup_input_quattro_C = createSetupItem(SETUP.QUATTRO_C);
        this.menuItem_setup_input_quattro_D = createSetupItem(SETUP.QUATTRO_D);
        this.menuItem_setup_input_wideband = createSetupItem(SETUP.WIDEBAND);
        this.menuItem_setup_input_wideband_ABCD = createSetupItem(SETUP.WIDEBAND_ABCD);
        this.menuItem_setup_input_wideband_AB = createSetupItem(SETUP.WIDEBAND_AB);
        this.menuItem_setup_input_wideband_CD = createSetupItem(SETUP.WIDEBAND_CD);
        this.menuItem_setup_input_hybrid = createSetupItem(SETUP.HYBRID);
        // The ABCD entry is the same object placed in the wideband drop-down below. A
        // ToolStripItem belongs to one owner collection at a time, and onDeviceChanged clears the
        // drop-downs before re-adding it.
        this.lnbWidebandItems = new ToolStripMenuItem[]
        {
            this.menuItem_setup_input_wideband_ABCD,
            createSetupItem(SETUP.WIDEBAND_A),
            createSetupItem(SETUP.WIDEBAND_B),
            createSetupItem(SETUP.WIDEBAND_C),
            createSetupItem(SETUP.WIDEBAND_D)
        };

        this.menu_item_setup_LOF = new SetupMenuItem(SETUP.LOF, "Edit local oscillator frequencies", setupEvHandler);
        this.menu_item_setup_InputPorts = new SetupMenuItem(SETUP.INPUT_PORTS_MAP, "Input ports assignment", setupEvHandler);
        this.menuItem_setup_legacy = createSetupItem(SETUP.LEGACY);

        this.menuItem_setup_remap = createSetupItem(SETUP.REMAP);

        this.menuItem_setup_dlnb = createSetupItem(SETUP.DLNB);
        this.menu_toolStripSeparator_setup_gain = new ToolStripSeparator();
        this.menuItem_setup_gain = createSetupItem(SETUP.GAIN);

        // create interface's menu items

        this.menuItem_interface = new ToolStripMenuItem("Interface");
        // USB starts disabled and becomes enabled only through onIfaceChanged with IFACE.USB and
        // connected true.
        menuItem_interface_usb = new ToolStripMenuItem("USB");
        this.menuItem_interface_usb.CheckOnClick = true;
        this.menuItem_interface_usb.Enabled = false;
        this.menuItem_interface_usb.Click += new EventHandler(onUSBClick);
        // Bluetooth and MQTT start hidden and disabled; enableBT, enableMQTT or a non-USB
        // onIfaceChanged call reveals them together with the Interface menu.
        this.menuItem_interface_bt = new ToolStripMenuItem("Bluetooth");
        this.menuItem_interface_bt.CheckOnClick = true;
        this.menuItem_interface_bt.Enabled = false;
        this.menuItem_interface_bt.Visible = false;
        this.menuItem_interface_bt.Click += new EventHandler(onBTClick);
        this.menuItem_interface_mqtt = new ToolStripMenuItem("MQTT");
        this.menuItem_interface_mqtt.CheckOnClick = true;
        this.menuItem_interface_mqtt.Enabled = false;
        this.menuItem_interface_mqtt.Visible = false;
        this.menuItem_interface_mqtt.Click += new EventHandler(onMQTTClick);
        // The whole Interface menu stays hidden until enableBT or enableMQTT runs; a USB
        // connection alone does not reveal it.
        this.menuItem_interface.Visible = false;
        this.menuItem_interface.DropDownItems.Add(this.menuItem_interface_usb);
        this.menuItem_interface.DropDownItems.Add(this.menuItem_interface_bt);
        this.menuItem_interface.DropDownItems.Add(this.menuItem_interface_mqtt);

        // ! -- create debug's menu items

        EventHandler debugEvHandler = new EventHandler(onDebugClick);
        this.menuItem_debug = new ToolStripMenuItem(this.m_resource.get(CResource.STRING.MENU_DEBUG));

        this.menuItem_debug_console = new ToolStripMenuItem(this.m_resource.get(CResource.STRING.MENU_DEBUG_CONSOLE), null, debugEvHandler);
        this.menuItem_debug_sniffer = new ToolStripMenuItem("Sniffer", null, debugEvHandler);
        this.menuItem_debug_programmer = new ToolStripMenuItem(this.m_resource.get(CResource.STRING.MENU_DEBUG_PROGRAMMER), null, debugEvHandler);
        this.menuItem_debug_dsq = new ToolStripMenuItem(this.m_resource.get(CResource.STRING.MENU_DEBUG_SEND_DSQ), null, debugEvHandler);
        this.menuItem_debug_dsq_gang = new ToolStripMenuItem(this.m_resource.get(CResource.STRING.MENU_DEBUG_SEND_DSQ_GANG), null, debugEvHandler);
        this.menuItem_debug_store_dsq = new ToolStripMenuItem(this.m_resource.get(CResource.STRING.MENU_DEBUG_STORE_DSQ_PROGRAMMER), null, debugEvHandler);
        this.menuItem_debug_script = new ToolStripMenuItem(this.m_resource.get(CResource.STRING.MENU_DEBUG_GENERATE_SCRIPT), null, debugEvHandler);
        this.menuItem_debug_test = new ToolStripMenuItem(this.m_resource.get(CResource.STRING.MENU_DEBUG_RUN_SCRIPT), null, debugEvHandler);
        this.menuItem_debug_frames = new ToolStripMenuItem(this.m_resource.get(CResource.STRING.MENU_DEBUG_GENERATE_FRAME), null, debugEvHandler);
        this.menuItem_debug_selftest = new ToolStripMenuItem(this.m_resource.get(CResource.STRING.MENU_DEBUG_SELF_TEST), null, debugEvHandler);
        this.menuItem_debug_dump_cfg = new ToolStripMenuItem(this.m_resource.get(CResource.STRING.MENU_DEBUG_DUMP_CFG), null, debugEvHandler);
        this.menuItem_debug_update_folder = new ToolStripMenuItem(this.m_resource.get(CResource.STRING.MENU_DEBUG_UPDATE_FOLDER), null, debugEvHandler);

        // ! -- create view's menu items

        EventHandler viewEvHandler = new EventHandler(onViewClick);

        this.menuItem_view = new ToolStripMenuItem("View");
        this.menuItem_viewAdvMode = new ToolStripMenuItem("Advanced mode",null, viewEvHandler);
        // The initial check mark follows Module1.FULL_VERSION; later toggles in onViewClick set it
        // from Module1.ADVANCED_MODE.
        this.menuItem_viewAdvMode.Checked = Module1.FULL_VERSION;
        menuItem_view.DropDownItems.Add(this.menuItem_viewAdvMode);

        // ! -- create help's menu items

        EventHandler helpEvHandler = new EventHandler(onHelpClick);
        this.menuItem_help = new ToolStripMenuItem(this.m_resource.get(CResource.STRING.MENU_HELP));
        this.menuItem_help_help = new ToolStripMenuItem(this.m_resource.get(CResource.STRING.MENU_HELP_F1), m_resource.get(CResource.ICON.HELP), helpEvHandler);
        this.menuItem_help_about = new ToolStripMenuItem(this.m_resource.get(CResource.STRING.MENU_HELP_ABOUT), null, helpEvHandler);
        // beta -- test MENU_XX
        this.menuItem_help_register = new ToolStripMenuItem("Register product", null, helpEvHandler);

        // add items to the menu's drop-down list

        ToolStripItem[] taskItems = new ToolStripItem[11];
        taskItems[0] = this.menuItem_task_create;
        taskItems[1] = this.menuItem_task_edit;
        taskItems[2] = this.menuItem_task_test;
        taskItems[3] = new ToolStripSeparator();
        taskItems[4] = this.menuItem_task_restore;
        taskItems[5] = this.menuItem_task_update;
        taskItems[6] = this.menuItem_task_dlnb;
        taskItems[7] = this.menuItem_task_read_log;
        taskItems[8] = new ToolStripSeparator();
        taskItems[9] = this.menuItem_task_reboot_PRIRIRO;
        taskItems[10] = this.menuItem_task_reset_PRIRIRO;
        this.menuItem_task.DropDownItems.AddRange(taskItems);

        // add edit task's sub-items to the drop-down list

        ToolStripItem[] taskSubItems1 = new ToolStripItem[3];
        taskSubItems1[0] = this.menuItem_task_edit_file;
        taskSubItems1[1] = this.menuItem_task_edit_device;
        taskSubItems1[2] = this.menuItem_task_edit_eeprom;
        this.menuItem_task_edit.DropDownItems.AddRange(taskSubItems1);

        // add test task's sub-items to the drop-down list

        ToolStripItem[] taskSubItems2 = new ToolStripItem[3];
        taskSubItems2[0] = this.menuItem_task_test_comm;
        taskSubItems2[1] = this.menuItem_task_test_ub;
        taskSubItems2[2] = this.menuItem_task_test_status;
        this.menuItem_task_test.DropDownItems.AddRange(taskSubItems2);

        // add items to the setup's drop-down list

        this.menuItem_setup.Visible = false;
        // Nineteen slots: mode items 0 to 6, the input separator, the quattro, wideband and hybrid
        // parents, the two fixed-caption items, a separator, legacy, remap, dlnb, the gain
        // separator and gain.
        ToolStripItem[] setupItems = new ToolStripItem[19];
        setupItems[0] = this.menuItem_setup_mode_unicable;
        setupItems[1] = this.menuItem_setup_mode_unicable_independent;
        setupItems[2] = this.menuItem_setup_mode_unicable_shared;
        setupItems[3] = this.menuItem_setup_mode_unicable_legacy;
        setupItems[4] = this.menuItem_setup_mode_static;
        setupItems[5] = this.menuItem_setup_mode_static_independent;
        setupItems[6] = this.menuItem_setup_mode_static_shared;
        setupItems[7] = this.menu_toolStripSeparator_setup_input;
        setupItems[8] = this.menuItem_setup_input_quattro;
        setupItems[9] = this.menuItem_setup_input_wideband;
        setupItems[10] = this.menuItem_setup_input_hybrid;
        setupItems[11] = this.menu_item_setup_LOF;
        setupItems[12] = this.menu_item_setup_InputPorts;
        setupItems[13] = new ToolStripSeparator();
        setupItems[14] = this.menuItem_setup_legacy;
        setupItems[15] = this.menuItem_setup_remap;
        setupItems[16] = this.menuItem_setup_dlnb;
        setupItems[17] = this.menu_toolStripSeparator_setup_gain;
        setupItems[18] = this.menuItem_setup_gain;
        this.menuItem_setup.DropDownItems.AddRange(setupItems);

        // add setup's quattro sub-items to the drop-down list

        ToolStripItem[] setupSubItems1 = new ToolStripItem[6];
        setupSubItems1[0] = this.menuItem_setup_input_quattro_ABCD;
        setupSubItems1[1] = new ToolStripSeparator();
        setupSubItems1[2] = this.menuItem_setup_input_quattro_A;
        setupSubItems1[3] = this.menuItem_setup_input_quattro_B;
        setupSubItems1[4] = this.menuItem_setup_input_quattro_C;
        setupSubItems1[5] = this.menuItem_setup_input_quattro_D;
        this.menuItem_setup_input_quattro.DropDownItems.AddRange(setupSubItems1);

        // add setup's wideband sub-items to the drop-down list

        ToolStripItem[] setupSubItems2 = new ToolStripItem[3];
        setupSubItems2[0] = this.menuItem_setup_input_wideband_ABCD;
        setupSubItems2[1] = this.menuItem_setup_input_wideband_AB;
        setupSubItems2[2] = this.menuItem_setup_input_wideband_CD;
        this.menuItem_setup_input_wideband.DropDownItems.AddRange(setupSubItems2);

        // ! -- add items to the debug's drop-down list

        ToolStripItem[] debugItems = new ToolStripItem[12];
        debugItems[0] = this.menuItem_debug_console;
        debugItems[1] = this.menuItem_debug_sniffer;
        debugItems[2] = this.menuItem_debug_programmer;
        debugItems[3] = this.menuItem_debug_dsq;
        debugItems[4] = this.menuItem_debug_dsq_gang;
        debugItems[5] = this.menuItem_debug_store_dsq;
        debugItems[6] = this.menuItem_debug_script;
        debugItems[7] = this.menuItem_debug_test;
        debugItems[8] = this.menuItem_debug_frames;
        debugItems[9] = this.menuItem_debug_selftest;
        debugItems[10] = this.menuItem_debug_dump_cfg;
        debugItems[11] = this.menuItem_debug_update_folder;
        this.menuItem_debug.DropDownItems.AddRange(debugItems);

        // add items to the help's drop-down list

        ToolStripItem[] helpItems = new ToolStripItem[3];
        helpItems[0] = this.menuItem_help_help;
        helpItems[1] = this.menuItem_help_register;
        helpItems[2] = this.menuItem_help_about;

        this.menuItem_help.DropDownItems.AddRange(helpItems);

        // ! -- tooltip text for "debug" tools
        String s;

        // Of the debug items, only menuItem_debug_sniffer and menuItem_debug_store_dsq are left
        // without a tooltip here.
        s = resource.get(CResource.STRING.TOOLTIP_MENU_DEBUG_CONSOLE);
        menuItem_debug_console.AutoToolTip = true;
        menuItem_debug_console.ToolTipText = s;

        s = resource.get(CResource.STRING.TOOLTIP_MENU_DEBUG_PROGRAMMER);
        menuItem_debug_programmer.AutoToolTip = true;
        menuItem_debug_programmer.ToolTipText = s;

        s = resource.get(CResource.STRING.TOOLTIP_MENU_DEBUG_SEND_DSQ);
        menuItem_debug_dsq.AutoToolTip = true;
        menuItem_debug_dsq.ToolTipText = s;

        s = resource.get(CResource.STRING.TOOLTIP_MENU_DEBUG_SEND_DSQ_GANG);
        menuItem_debug_dsq_gang.AutoToolTip = true;
        menuItem_debug_dsq_gang.ToolTipText = s;

        s = resource.get(CResource.STRING.TOOLTIP_MENU_DEBUG_GENERATE_SCRIPT);
        menuItem_debug_script.AutoToolTip = true;
        menuItem_debug_script.ToolTipText = s;

        s = resource.get(CResource.STRING.TOOLTIP_MENU_DEBUG_RUN_SCRIPT);
        menuItem_debug_test.AutoToolTip = true;
        menuItem_debug_test.ToolTipText = s;

        s = resource.get(CResource.STRING.TOOLTIP_MENU_DEBUG_GENERATE_FRAME);
        menuItem_debug_frames.AutoToolTip = true;
        menuItem_debug_frames.ToolTipText = s;

        s = resource.get(CResource.STRING.TOOLTIP_MENU_DEBUG_SELF_TEST);
        menuItem_debug_selftest.AutoToolTip = true;
        menuItem_debug_selftest.ToolTipText = s;

        s = resource.get(CResource.STRING.TOOLTIP_MENU_DEBUG_DUMP_CFG);
        menuItem_debug_dump_cfg.AutoToolTip = true;
        menuItem_debug_dump_cfg.ToolTipText = s;

        s = resource.get(CResource.STRING.TOOLTIP_MENU_DEBUG_UPDATE_FOLDER);
        menuItem_debug_update_folder.AutoToolTip = true;
        menuItem_debug_update_folder.ToolTipText = s;

        // ! -- tooltip text for "help" tools

        s = resource.get(CResource.STRING.TOOLTIP_MENU_HELP_F1);
        menuItem_help_help.AutoToolTip = true;
        menuItem_help_help.ToolTipText = s;

        s = resource.get(CResource.STRING.TOOLTIP_MENU_HELP_ABOUT);
        menuItem_help_about.AutoToolTip = true;
        menuItem_help_about.ToolTipText = s;

        // Visibility gates applied once at construction. The userband test is hidden in
        // static-only builds. The debug menu and its run-script item appear only with
        // FULL_VERSION.
        this.menuItem_task_test_ub.Visible = !Module1.STATIC_ONLY;
        this.menuItem_task_dlnb.Visible = true;
        this.menuItem_debug.Visible = Module1.FULL_VERSION;
        this.menuItem_debug_test.Visible = Module1.FULL_VERSION;

        // add items to the menu

        m_menu.SuspendLayout();

        // Suspending layout while the six top-level menus are added avoids a relayout per item;
        // ResumeLayout(false) followed by PerformLayout then lays the strip out once.
        ToolStripItem[] menuItems = new ToolStripItem[6];
        menuItems[0] = this.menuItem_task;
        menuItems[1] = this.menuItem_setup;
        menuItems[2] = this.menuItem_interface;
        menuItems[3] = this.menuItem_debug;
        menuItems[4] = this.menuItem_view;
        menuItems[5] = this.menuItem_help;
        m_menu.Items.AddRange(menuItems);

        m_menu.ResumeLayout(false);
        m_menu.PerformLayout();

        // GC.KeepAlive keeps this instance reachable at least until this point.
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Called with the current device, or with null to hide the Setup menu. With a device, it
    /// recomputes visibility, enabled and check state of every setup item from the device's
    /// capability flags, its configuration and the Module1 flags, then rebuilds the input
    /// sub-menus. With null, the method only hides the menu and clears m_device, so items keep
    /// their previous state until the next device arrives.
    /// </summary>
    public
    void
    onDeviceChanged(CDevice device)
    {
        this.menuItem_setup.Visible = (device != null) ? true : false;

        this.m_device = device;

        if (device != null)
        {
            CDevConfig cfg = device.Config;
            bool chain_check;

            // The input-port mapping item needs advanced mode only; the LOF item also needs the OS
            // value tested here and a switch device type.
            this.menu_item_setup_InputPorts.Visible = Module1.ADVANCED_MODE;
            this.menu_item_setup_LOF.Visible = ((Module1.ADVANCED_MODE) &&
                                                (device.Os == OS.ENTROPIC) && (device.Type == CDevice.TYPE.SWITCH)) ? true : false;

            // Each mode item is shown only when the build is not static-only and the device
            // reports that mode, and its check state comes from the configuration. For example,
            // Mode DYNAMIC with Output SHARED checks the unicable parent and its shared child and
            // leaves the independent child unchecked.
            this.menuItem_setup_mode_unicable.Visible = ((!Module1.STATIC_ONLY)&&(device.SupportModeDyn)) ? true : false;
            this.menuItem_setup_mode_unicable.Checked = (cfg.Mode == CDevChannel.MODE.DYNAMIC) ? true : false;
            this.menuItem_setup_mode_unicable_independent.Visible = ((!Module1.STATIC_ONLY)&&(device.SupportModeDynInde)) ? true : false;
            this.menuItem_setup_mode_unicable_independent.Checked = ((cfg.Mode==CDevChannel.MODE.DYNAMIC)&&(cfg.Output==CDevConfig.OUTPUT.INDEPENDENT)) ? true : false;
            this.menuItem_setup_mode_unicable_shared.Visible = ((!Module1.STATIC_ONLY)&&(device.SupportModeDynShared)) ? true : false;
            this.menuItem_setup_mode_unicable_shared.Checked = ((cfg.Mode == CDevChannel.MODE.DYNAMIC) && (cfg.Output == CDevConfig.OUTPUT.SHARED)) ? true : false;
            // This method never shows the unicable legacy mode item.
            this.menuItem_setup_mode_unicable_legacy.Visible = false;
            this.menuItem_setup_mode_static.Visible = ((!Module1.STATIC_ONLY)&&(device.SupportModeFix)) ? true : false;
            this.menuItem_setup_mode_static.Checked = (cfg.Mode == CDevChannel.MODE.FIXED) ? true : false;
            this.menuItem_setup_mode_static_independent.Visible = ((!Module1.STATIC_ONLY)&&(device.SupportModeFixInde)) ? true : false;
            this.menuItem_setup_mode_static_independent.Checked = ((cfg.Mode == CDevChannel.MODE.FIXED) && (cfg.Output == CDevConfig.OUTPUT.INDEPENDENT)) ? true : false;
            this.menuItem_setup_mode_static_shared.Visible = ((!Module1.STATIC_ONLY)&&(device.SupportModeFixShared)) ? true : false;
            this.menuItem_setup_mode_static_shared.Checked = ((cfg.Mode == CDevChannel.MODE.FIXED) && (cfg.Output == CDevConfig.OUTPUT.SHARED)) ? true : false;

            // Caption and tooltip are reassigned on every device change; the item stays visible
            // but is enabled only when the configuration supports legacy.
            this.menuItem_setup_legacy.Text = m_resource.get(CResource.STRING.MENU_SETUP_LEGACY);
            String tooltip = m_resource.get(CResource.STRING.TOOLTIP_MENU_SETUP_LEGACY);
            this.menuItem_setup_legacy.AutoToolTip = true;
            this.menuItem_setup_legacy.ToolTipText = tooltip;
            this.menuItem_setup_legacy.Enabled = cfg.SupportLegacy;
            this.menuItem_setup_legacy.Checked = cfg.Legacy;

            this.menuItem_setup_remap.Visible = (device.SupportRemap ? true : false);
            this.menuItem_setup_remap.Enabled = cfg.EnableRemap;
            this.menuItem_setup_remap.Checked = cfg.Remap;
            this.menuItem_setup_dlnb.Visible = (device.SupportDlnb ? true : false);
            this.menuItem_setup_dlnb.Enabled= cfg.EnableDlnb;
            this.menuItem_setup_dlnb.Checked = cfg.Dlnb;
            this.menu_toolStripSeparator_setup_gain.Visible = Module1.ADVANCED_MODE;
            // Gain is enabled when the device exposes either DacAttenuation or PowerThreshold, and
            // shown only in advanced mode.
            this.menuItem_setup_gain.Enabled = (device.DacAttenuation != null || device.PowerThreshold != null);
            this.menuItem_setup_gain.Visible = Module1.ADVANCED_MODE;

            // coverity[deref_ptr]
            chain_check = ((device.SupportChain ? true : false) || (device.SupportWideBand ? true : false));
            // chain_check starts true when the device supports chain or wideband input; in FIXED
            // mode it also needs advanced mode. Example: SupportChain true, Mode FIXED and
            // advanced mode off give false, so the input separator is hidden and, for a non-switch
            // device, both input parents are hidden below.
            if (cfg.Mode == CDevChannel.MODE.FIXED) {
                // coverity[deref_ptr]
                chain_check = (Module1.ADVANCED_MODE && chain_check);
            }

            // coverity[deref_ptr]
            this.menu_toolStripSeparator_setup_input.Visible = chain_check;
            // Parent visibility comes from device support alone here, but the branches below may
            // hide the parents again.
            this.menuItem_setup_input_quattro.Visible = (device.SupportChain ? true : false);
            this.menuItem_setup_input_quattro.Checked = (cfg.isQuattro()) ? true : false;
            this.menuItem_setup_input_quattro_ABCD.Checked = (cfg.Input == CDevConfig.INPUT.QUATTRO_ABCD) ? true : false;
            this.menuItem_setup_input_quattro_A.Checked = (cfg.Input == CDevConfig.INPUT.QUATTRO_A) ? true : false;
            this.menuItem_setup_input_quattro_B.Checked = (cfg.Input == CDevConfig.INPUT.QUATTRO_B) ? true : false;
            this.menuItem_setup_input_quattro_C.Checked = (cfg.Input == CDevConfig.INPUT.QUATTRO_C) ? true : false;
            this.menuItem_setup_input_quattro_D.Checked = (cfg.Input == CDevConfig.INPUT.QUATTRO_D) ? true : false;
            this.menuItem_setup_input_wideband.Visible = (device.SupportWideBand ? true : false);
            this.menuItem_setup_input_wideband.Checked = (cfg.isWideBand()) ? true : false;
            this.menuItem_setup_input_wideband_ABCD.Checked = (cfg.Input == CDevConfig.INPUT.WIDEBAND_ABCD) ? true : false;
            this.menuItem_setup_input_wideband_AB.Checked = (cfg.Input == CDevConfig.INPUT.WIDEBAND_AB) ? true : false;
            this.menuItem_setup_input_wideband_CD.Checked = (cfg.Input == CDevConfig.INPUT.WIDEBAND_CD) ? true : false;
            // The hybrid item appears only while the configuration already uses HYBRID_QWB, and is
            // then also checked.
            this.menuItem_setup_input_hybrid.Visible = (cfg.Input == CDevConfig.INPUT.HYBRID_QWB) ? true : false;
            this.menuItem_setup_input_hybrid.Checked = (cfg.Input == CDevConfig.INPUT.HYBRID_QWB) ? true : false;

            // Switch devices get resource captions for both parents and always show the separator,
            // even when chain_check is false. A non-switch device with chain_check shows one
            // parent captioned "Satellite position" for the active input and hides the other.
            // Without chain_check, both parents are hidden.
            if (device.Type == CDevice.TYPE.SWITCH)
            {
                menuItem_setup_input_quattro.Text = m_resource.get(CResource.STRING.MENU_SETUP_INPUT_QUATTRO);
                menuItem_setup_input_wideband.Text = m_resource.get(CResource.STRING.MENU_SETUP_INPUT_WIDEBAND);
                // coverity[deref_ptr]
                menu_toolStripSeparator_setup_input.Visible = true;
            }
            else if(chain_check)
            {
                // If the input is neither quattro nor wideband, both parents keep the visibility
                // set above and whatever caption they last had.
                if (cfg.isQuattro())
                {
                    menuItem_setup_input_quattro.Text = "Satellite position";
                    menuItem_setup_input_wideband.Visible = false;
                }
                else if (cfg.isWideBand())
                {
                    menuItem_setup_input_wideband.Text = "Satellite position";
                    menuItem_setup_input_quattro.Visible = false;
                }
            }
            else
            {
                menuItem_setup_input_quattro.Visible = false;
                menuItem_setup_input_wideband.Visible = false;
            }

            // Both drop-downs are emptied on every call so items are never listed twice; when
            // chain_check is false, they stay empty.
            menuItem_setup_input_quattro.DropDownItems.Clear();
            menuItem_setup_input_wideband.DropDownItems.Clear();
            // coverity[deref_ptr]
            if (chain_check)
            {
                // A new separator is made on each call, since Clear dropped the previous one.
                ToolStripItem[] quattroSubItems = new ToolStripItem[6];
                quattroSubItems[0] = this.menuItem_setup_input_quattro_ABCD;
                quattroSubItems[1] = new ToolStripSeparator();
                quattroSubItems[2] = this.menuItem_setup_input_quattro_A;
                quattroSubItems[3] = this.menuItem_setup_input_quattro_B;
                quattroSubItems[4] = this.menuItem_setup_input_quattro_C;
                quattroSubItems[5] = this.menuItem_setup_input_quattro_D;

                // Switch devices get a single populated sub-menu: the wideband ports when the
                // input is wideband, otherwise the quattro items. The other parent stays empty,
                // and an empty wideband parent makes onSetupClick raise SETUP.WIDEBAND on a direct
                // click.
                if (device.Type == CDevice.TYPE.SWITCH)
                {
                    if (cfg.isWideBand())
                    {
                        // Input-port assignment is hidden for a switch on wideband input,
                        // overriding the advanced-mode visibility set earlier.
                        menu_item_setup_InputPorts.Visible = false;

                        // lnbWidebandItems[0] is the ABCD item, already checked from cfg.Input
                        // above; only the single-port items are updated here.
                        lnbWidebandItems[1].Checked = (cfg.Input == CDevConfig.INPUT.WIDEBAND_A) ? true : false;
                        lnbWidebandItems[2].Checked = (cfg.Input == CDevConfig.INPUT.WIDEBAND_B) ? true : false;
                        lnbWidebandItems[3].Checked = (cfg.Input == CDevConfig.INPUT.WIDEBAND_C) ? true : false;
                        lnbWidebandItems[4].Checked = (cfg.Input == CDevConfig.INPUT.WIDEBAND_D) ? true : false;

                        menuItem_setup_input_wideband.DropDownItems.AddRange(lnbWidebandItems);
                        // Inserting at index 1 yields the order ABCD, separator, A, B, C, D.
                        menuItem_setup_input_wideband.DropDownItems.Insert(1, new ToolStripSeparator());
                    }
                    else
                    {
                        menuItem_setup_input_quattro.DropDownItems.AddRange(quattroSubItems);
                    }
                }
                else
                {
                    // Non-switch devices get the full quattro list but only the AB and CD wideband
                    // items; the wideband ABCD item is not offered to them.
                    menuItem_setup_input_quattro.DropDownItems.AddRange(quattroSubItems);

                    ToolStripItem[] widebandSubItems = new ToolStripItem[2];
                    widebandSubItems[0] = this.menuItem_setup_input_wideband_AB;
                    widebandSubItems[1] = this.menuItem_setup_input_wideband_CD;
                    menuItem_setup_input_wideband.DropDownItems.AddRange(widebandSubItems);
                }
            }

            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// Called with programmer presence. Most task items and the sniffer follow detected directly,
    /// while Create, Edit file and the two parent items are not touched here. MarshalAs U1 marshals
    /// the flag as one byte for interop callers.
    /// </summary>
    public
    void
    onProgrammerDetection([MarshalAs(UnmanagedType.U1)] Boolean detected)
    {
        this.menuItem_task_edit_device.Enabled = detected;
        this.menuItem_task_edit_eeprom.Enabled = detected;
        this.menuItem_task_test.Enabled = detected;
        this.menuItem_task_test_comm.Enabled = detected;
        this.menuItem_task_test_ub.Enabled = detected;
        this.menuItem_task_test_status.Enabled = detected;
        this.menuItem_task_restore.Enabled = detected;
        this.menuItem_task_update.Enabled = detected;        
        this.menuItem_task_dlnb.Enabled = detected;
        this.menuItem_task_reboot_PRIRIRO.Enabled = detected;
        this.menuItem_task_reset_PRIRIRO.Enabled = detected;
        // Read log stays enabled unless no programmer is detected in a build without FULL_VERSION;
        // detected false with FULL_VERSION true still enables it.
        this.menuItem_task_read_log.Enabled = ((!detected) && (!Module1.FULL_VERSION)) ? false : true;

        this.menuItem_debug_sniffer.Enabled = detected;
    }

    /// <summary>
    /// Shows the Interface menu with Bluetooth enabled; onIfaceChanged calls it on every Bluetooth
    /// report, and repeated calls just reassign the same values.
    /// </summary>
    public
    void
    enableBT()
    {
        this.menuItem_interface.Visible = true;
        this.menuItem_interface_bt.Visible = true;
        this.menuItem_interface_bt.Enabled = true;
    }

    public
    void
    enableMQTT()
    {
        this.menuItem_interface.Visible = true;
        this.menuItem_interface_mqtt.Visible = true;
        this.menuItem_interface_mqtt.Enabled = true;
    }

    /// <summary>
    /// Reflects a connection change. The reporting interface's check mark follows connected, and on
    /// connect the other two are unchecked, so at most one is checked after any connect. A
    /// disconnect leaves the others untouched. Any iface other than USB or MQTT is handled as
    /// Bluetooth.
    /// </summary>
    public
    void
    onIfaceChanged(IFACE iface, [MarshalAs(UnmanagedType.U1)] Boolean connected)
    {
        if (iface == IFACE.USB)
        {
            // Only USB ties Enabled to the connection, so a USB disconnect greys the item out;
            // Bluetooth and MQTT stay enabled once shown.
            this.menuItem_interface_usb.Enabled = connected;
            this.menuItem_interface_usb.Checked = connected;
            if (connected)
            {
                this.menuItem_interface_bt.Checked = false;
                this.menuItem_interface_mqtt.Checked = false;
            }
        }
        else
        {
            if (iface == IFACE.MQTT)
            {
                enableMQTT();
                this.menuItem_interface_mqtt.Checked = connected;
                if (connected)
                {
                    this.menuItem_interface_bt.Checked = false;
                    this.menuItem_interface_usb.Checked = false;
                }
            }
            else
            {
                enableBT();
                this.menuItem_interface_bt.Checked = connected;
                if (connected)
                {
                    this.menuItem_interface_usb.Checked = false;
                    this.menuItem_interface_mqtt.Checked = false;
                }
            }
        }
    }

    /// <summary>
    /// Task items are TaskMenuItem instances, so their taskID is reported directly; a sender of any
    /// other type raises nothing.
    /// </summary>
    private
    void
    onTaskClick(Object sender, EventArgs e)
    {
        TaskMenuItem mi = sender as TaskMenuItem;

        if (mi != null)
        {
            TaskItemClicked?.Invoke(mi.taskID);
        }
    }

    /// <summary>
    /// Setup items report their setupID, except that the wideband parent is handled specially.
    /// </summary>
    private
    void
    onSetupClick(Object sender, EventArgs e)
    {
        SetupMenuItem mi = sender as SetupMenuItem;

        // ! -- send event on "Setup --> Input --> LNB" item with no sub-items (option not available)
        if (sender == menuItem_setup_input_wideband)
        {
            // The quattro parent gets no such check, so a click on it raises SETUP.QUATTRO even
            // when it has sub-items.
            if (menuItem_setup_input_wideband.DropDown.Items.Count == 0)
            {
                SetupItemClicked?.Invoke(SETUP.WIDEBAND);
            }
        }
        else if (mi != null)
        {
            SetupItemClicked?.Invoke(mi.setupID);
        }
    }

    /// <summary>
    /// Toggles Module1.ADVANCED_MODE and syncs the check mark. With a known device, it replays
    /// onDeviceChanged so advanced-only items refresh, then raises ViewItemClicked; without a
    /// device, no event is raised. The warning appears each time the mode is switched on, whether
    /// or not a device is known.
    /// </summary>
    private
    void
    onViewClick(Object sender, EventArgs e)
    {
        if (sender == menuItem_viewAdvMode)
        {
            Module1.ADVANCED_MODE = (Module1.ADVANCED_MODE ? false : true);
            menuItem_viewAdvMode.Checked = Module1.ADVANCED_MODE;

            if (m_device != null)
            {
                onDeviceChanged(m_device);
                ViewItemClicked?.Invoke(VIEW.ADVANCED_MODE);
            }

            if (Module1.ADVANCED_MODE)
            {
                Module1.showError("You have enabled the advanced editing mode, be aware that " +
                            "this feature allows modifying additional parameters of the device, that might cause the product to run in experimental mode.");
            }
        }

        GC.KeepAlive(this);
    }

    /// <summary>
    /// Maps the clicked debug item to its DEBUG value by comparing the sender with each field; a
    /// sender that matches none raises nothing. Adding a debug item needs a branch here as well as
    /// its creation in the constructor.
    /// </summary>
    private
    void
    onDebugClick(Object sender, EventArgs e)
    {
        #pragma warning disable

        if (sender == menuItem_debug_console)
        {
            DebugItemClicked?.Invoke(DEBUG.CONSOLE);
        }
        else if (sender == menuItem_debug_sniffer)
        {
            DebugItemClicked?.Invoke(DEBUG.SNIFFER);
        }
        else if (sender == menuItem_debug_programmer)
        {
            DebugItemClicked?.Invoke(DEBUG.PROGRAMMER);
        }
        else if (sender == menuItem_debug_dsq)
        {
            DebugItemClicked?.Invoke(DEBUG.DSQ_FILE_SINGLE);
        }
        else if (sender == menuItem_debug_dsq_gang)
        {
            DebugItemClicked?.Invoke(DEBUG.DSQ_FILE_GANG);
        }
        else if (sender == menuItem_debug_store_dsq)
        {
            DebugItemClicked?.Invoke(DEBUG.STORE_DSQ_FILE);
        }
        else if (sender == menuItem_debug_script)
        {
            // menuItem_debug_script maps to SCRIPT_SUMMARY, while menuItem_debug_test below maps
            // to SCRIPT_FILE.
            DebugItemClicked?.Invoke(DEBUG.SCRIPT_SUMMARY);
        }
        else if (sender == menuItem_debug_test)
        {
            DebugItemClicked?.Invoke(DEBUG.SCRIPT_FILE);
        }
        else if (sender == menuItem_debug_frames)
        {
            DebugItemClicked?.Invoke(DEBUG.FRAME_GENERATOR);
        }
        else if (sender == menuItem_debug_selftest)
        {
            DebugItemClicked?.Invoke(DEBUG.SELFTEST);
        }
        else if (sender == menuItem_debug_dump_cfg)
        {
            DebugItemClicked?.Invoke(DEBUG.DUMP_CONFIG);
        }
        else if (sender == menuItem_debug_update_folder)
        {
            DebugItemClicked?.Invoke(DEBUG.UPDATE_FOLDER);
        }

        #pragma warning restore
    }

    /// <summary>
    /// Same sender comparison for help items; HELP.F1 comes from the item built with the help icon.
    /// </summary>
    private
    void
    onHelpClick(Object sender, EventArgs e)
    {
        if (sender == menuItem_help_about)
        {
            HelpItemClicked?.Invoke(HELP.ABOUT);
        }
        else if (sender == menuItem_help_register)
        {
            HelpItemClicked?.Invoke(HELP.REGISTER);
        }
        else if (sender == menuItem_help_help)
        {
           HelpItemClicked?.Invoke(HELP.F1);
        }
    }

    /// <summary>
    /// Each interface handler passes its fixed item field, not the sender, along with the matching
    /// IFACE value.
    /// </summary>
    private void onUSBClick(Object sender, EventArgs e)
    {
        IfaceItemClicked?.Invoke(IFACE.USB, menuItem_interface_usb);
    }

    private void onBTClick(Object sender, EventArgs e)
    {
        IfaceItemClicked?.Invoke(IFACE.BLUETOOTH, menuItem_interface_bt);
    }

    private void onMQTTClick(Object sender, EventArgs e)
    {
        IfaceItemClicked?.Invoke(IFACE.MQTT, menuItem_interface_mqtt);
    }

    /// <summary>
    /// Builds a TaskMenuItem that carries id and the shared task handler; a tooltip is attached
    /// only when tipID's underlying value is above zero.
    /// </summary>
    private ToolStripMenuItem createTaskItem(TASK id, CResource.STRING strID, CResource.STRING tipID)
    {
        ToolStripMenuItem item = new TaskMenuItem(id, m_resource.get(strID), taskEvHandler);

        if (tipID > 0)
        {
            CResource resource = m_resource;

            item.ToolTipText = resource.get(tipID);
            item.AutoToolTip = true;
        }

        return item;
    }

    /// <summary>
    /// Caption and tooltip come from the resource strings named after the item: MENU_SETUP_MODE_*
    /// for the output modes, MENU_SETUP_INPUT_* for the inputs (Sat ABCD for both ABCD items, the
    /// quattro A to D captions for the single wideband ports), MENU_SETUP_* for the rest.
    /// </summary>
    private ToolStripMenuItem createSetupItem(SETUP id)
    {
        // Every switch path assigns strID; Enum.Parse throws if the built name is not a
        // CResource.STRING member.
        CResource.STRING strID;
        CResource.STRING tipID = CResource.STRING.EMPTY;
        string name = id.ToString();

        switch (id)
        {
            case SETUP.QUATTRO_ABCD:
            case SETUP.WIDEBAND_ABCD:
                strID = CResource.STRING.MENU_SETUP_INPUT_SAT_ABCD;
                break;
            case SETUP.WIDEBAND_A:
            case SETUP.WIDEBAND_B:
            case SETUP.WIDEBAND_C:
            case SETUP.WIDEBAND_D:
                // Substring(9) drops the nine-character "WIDEBAND_" prefix, so WIDEBAND_C gives
                // "C" and the caption name MENU_SETUP_INPUT_QUATTRO_C.
                strID = (CResource.STRING)Enum.Parse(typeof(CResource.STRING), "MENU_SETUP_INPUT_QUATTRO_" + name.Substring(9));
                break;
            default:
                // Examples: UNICABLE_SHARED is at or before STATIC_LEGACY, so it parses
                // MENU_SETUP_MODE_UNICABLE_SHARED; QUATTRO falls before HYBRID and parses
                // MENU_SETUP_INPUT_QUATTRO; REMAP comes after HYBRID and parses MENU_SETUP_REMAP.
                string prefix = (id <= SETUP.STATIC_LEGACY) ? "MODE_" : (id <= SETUP.HYBRID) ? "INPUT_" : "";
                strID = (CResource.STRING)Enum.Parse(typeof(CResource.STRING), "MENU_SETUP_" + prefix + name);
                break;
        }
        // Not every item has a tooltip string; those without one get none.
        Enum.TryParse<CResource.STRING>("TOOLTIP_" + strID.ToString(), out tipID);
        // When the name is missing, TryParse sets tipID to the zero default, so the above-zero
        // test below skips the tooltip. QUATTRO_ABCD shares the SAT_ABCD caption, so its derived
        // name would be TOOLTIP_MENU_SETUP_INPUT_SAT_ABCD; this override gives it a tooltip string
        // of its own.
        if (id == SETUP.QUATTRO_ABCD)
        {
            tipID = CResource.STRING.TOOLTIP_MENU_SETUP_INPUT_QUATTRO_ABCD;
        }

        // SetupMenuItem carries id so that onSetupClick can report it.
        ToolStripMenuItem item = new SetupMenuItem(id, m_resource.get(strID), setupEvHandler);
        if (tipID > 0)
        {
            item.ToolTipText = m_resource.get(tipID);
            item.AutoToolTip = true;
        }

        return item;
    }

}
