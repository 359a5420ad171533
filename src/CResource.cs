/*
 * Fills lookup tables of strings, images and icon images from embedded resource sets, keyed by the
 * names of the nested enums, and also loads a window icon and a firmware blob. The constructor
 * first loads the generic set with dflt true, so every enum key gets an entry, null where the
 * resource is absent. It then overlays the second set, replacing only the entries that set
 * actually holds. Finally it may swap the START image for one chosen by the product mask. The get
 * overloads read these tables.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Resources;

public class CResource : object
{
	/// <summary>
	/// The default pass writes every ICON key, so a missing resource yields null here rather than a
	/// KeyNotFoundException.
	/// </summary>
	public Image get(CResource.ICON id)
	{
		return this.mIconEntries[id];
	}

	public Image get(CResource.IMAGE id)
	{
		return this.mImageEntries[id];
	}

	public string get(CResource.STRING id)
	{
		return this.mStringEntries[id];
	}

	/// <summary>
	/// Looks image_name up in the overlay set and replaces START only when the resource exists. A
	/// resource that is not an Image is stored as null.
	/// </summary>
	public void setStartOemLogo(string image_name)
	{
		Assembly executingAssembly = Assembly.GetExecutingAssembly();
		ResourceManager resourceManager = new ResourceManager("PRIRIRO.lornerex", executingAssembly);
		if (resourceManager != null && resourceManager.GetObject(image_name) != null)
		{
			this.mImageEntries[CResource.IMAGE.START] = (resourceManager.GetObject(image_name) as Image);
		}
	}

	public Icon Icon
	{
		get
		{
			return this.ary;
		}
		set
		{
			this.ary = value;
		}
	}

	/// <summary>
	/// Returns the blob read in the default pass, or null when that set has none.
	/// </summary>
	public byte[] getFwFile()
	{
		return this.mPicFw;
	}

	/// <summary>
	/// Returns the constant 588 only when the blob exceeds 133120 bytes; otherwise it returns 0.
	/// </summary>
	public ushort getAvailableFwVersion()
	{
		if (this.mPicFw != null && this.mPicFw.Length > 133120)
		{
			return 588;
		}
		return 0;
	}

	/// <summary>
	/// With dflt true, every enum key is written, including nulls for missing resources. With dflt
	/// false, only keys the set provides are overwritten. Resource names come from each enum
	/// member's ToString, so renaming a member changes which resource it loads.
	/// </summary>
	private void update(string filename, bool dflt)
	{
		Assembly executingAssembly = Assembly.GetExecutingAssembly();
		ResourceManager resourceManager = new ResourceManager(filename, executingAssembly);
		foreach (CResource.STRING id in Enum.GetValues(typeof(CResource.STRING)))
		{
			object @object = resourceManager.GetObject(id.ToString());
			if (dflt || @object != null)
			{
				// The as cast gives null for a resource of another type, so a present but mistyped
				// entry replaces the default with null.
				this.mStringEntries[id] = (@object as string);
			}
		}
		foreach (CResource.IMAGE id2 in Enum.GetValues(typeof(CResource.IMAGE)))
		{
			object object2 = resourceManager.GetObject(id2.ToString());
			if (dflt || object2 != null)
			{
				this.mImageEntries[id2] = (object2 as Image);
			}
		}
		foreach (CResource.ICON id3 in Enum.GetValues(typeof(CResource.ICON)))
		{
			object object3 = resourceManager.GetObject(id3.ToString());
			if (dflt || object3 != null)
			{
				this.mIconEntries[id3] = (object3 as Image);
			}
		}
		// The overlay pass replaces the icon only if its set contains one. The firmware blob is
		// read only in the default pass, so an overlay set cannot replace it.
		object object4 = resourceManager.GetObject("icon");
		if (dflt || object4 != null)
		{
			this.ary = (object4 as Icon);
			if (dflt)
			{
				object object5 = resourceManager.GetObject("ucII-programmer");
				if (object5 != null)
				{
					this.mPicFw = (object5 as byte[]);
				}
			}
		}
	}

	public CResource()
	{
		this.mStringEntries = new Dictionary<CResource.STRING, string>();
		this.mImageEntries = new Dictionary<CResource.IMAGE, Image>();
		this.mIconEntries = new Dictionary<CResource.ICON, Image>();
		this.update("PRIRIRO.generic", true);
		this.update("PRIRIRO.lornerex", false);
		// Bits 8 to 15 of the product mask pick the start logo. Values 8 and 9 both pick the same
		// image. Any value not listed keeps the START image from the resource sets.
		byte b = (byte)(CVersion.getProductMask() >> 8);
		if (b == 38)
		{
			this.setStartOemLogo("obnenor_start");
		}
		else
		{
			switch (b)
			{
			case 1:
			case 2:
				this.setStartOemLogo("lornerex_start");
				break;
			default:
				if (b == 9)
				{
					this.setStartOemLogo("sellanex_start");
				}
				break;
			case 3:
			case 4:
				this.setStartOemLogo("soldelin_start");
				break;
			case 8:
				this.setStartOemLogo("sellanex_start");
				break;
			}
		}
		GC.KeepAlive(this);
	}

	private Icon ary;

	private Dictionary<CResource.STRING, string> mStringEntries;

	private Dictionary<CResource.IMAGE, Image> mImageEntries;

	private Dictionary<CResource.ICON, Image> mIconEntries;

	private Icon mIcon;

	private byte[] mPicFw;

	/// <summary>
	/// Each member name is the resource key looked up by update.
	/// </summary>
	public enum ICON
	{
		ARROW_RETURN,
		ARROW_RIGHT,
		BLANK,
		BRACKET,
		BUTTON_ADD,
		BUTTON_COPY,
		BUTTON_DEL,
		BUTTON_EDIT,
		PASTE,
		CROSS,
		DB_EXPORT,
		DB_IMPORT,
		EDIT,
		HELP,
		LEGACY,
		LOCK,
		ROW_DEL,
		ROW_ADD,
		TABLE_IMPORT,
		TABLE_EDIT,
		TICK,
		UNLOCK,
		WARNING,
		ZOOM_IN,
		ZOOM_OUT
	}

	public enum IMAGE
	{
		LOGO,
		START
	}

	public enum STRING
	{
		EMPTY,
		PROGRAM_NAME,
		ABOUT,
		MANUFACTURER,
		URL,
		STANDARD_50494,
		STANDARD_50607,
		STANDARD_50XXX,
		SAVE_TO_FILE,
		SAVE_TO_PROGRAMMER,
		SAVE_TO_DEVICE,
		MENU_TASK,
		MENU_TASK_CREATE,
		MENU_TASK_EDIT,
		MENU_TASK_EDIT_FILE,
		MENU_TASK_EDIT_DEVICE,
		MENU_TASK_EDIT_PROGRAMMER,
		MENU_TASK_TEST,
		MENU_TASK_TEST_COMMUNICATION,
		MENU_TASK_TEST_UB,
		MENU_TASK_TEST_STATUS,
		MENU_TASK_RESTORE,
		MENU_TASK_UPDATE,
		MENU_TASK_DLNB,
		MENU_TASK_READ_LOG,
		MENU_TASK_RESTART_PROGRAMMER,
		MENU_TASK_RESTORE_PROGRAMMER,
		MENU_SETUP,
		MENU_SETUP_MODE_UNICABLE,
		MENU_SETUP_MODE_UNICABLE_INDEPENDENT,
		MENU_SETUP_MODE_UNICABLE_SHARED,
		MENU_SETUP_MODE_UNICABLE_LEGACY,
		MENU_SETUP_MODE_STATIC,
		MENU_SETUP_MODE_STATIC_INDEPENDENT,
		MENU_SETUP_MODE_STATIC_SHARED,
		MENU_SETUP_MODE_STATIC_LEGACY,
		MENU_SETUP_INPUT_QUATTRO,
		MENU_SETUP_INPUT_QUATTRO_A,
		MENU_SETUP_INPUT_QUATTRO_B,
		MENU_SETUP_INPUT_QUATTRO_C,
		MENU_SETUP_INPUT_QUATTRO_D,
		MENU_SETUP_INPUT_SAT_ABCD,
		MENU_SETUP_INPUT_WIDEBAND,
		MENU_SETUP_INPUT_WIDEBAND_AB,
		MENU_SETUP_INPUT_WIDEBAND_CD,
		MENU_SETUP_INPUT_HYBRID,
		MENU_SETUP_LEGACY,
		MENU_SETUP_DISH_ALIGNMENT,
		MENU_SETUP_REMAP,
		MENU_SETUP_DLNB,
		MENU_SETUP_GAIN,
		MENU_DEBUG,
		MENU_DEBUG_CONSOLE,
		MENU_DEBUG_PROGRAMMER,
		MENU_DEBUG_SEND_DSQ,
		MENU_DEBUG_SEND_DSQ_GANG,
		MENU_DEBUG_STORE_DSQ_PROGRAMMER,
		MENU_DEBUG_GENERATE_SCRIPT,
		MENU_DEBUG_RUN_SCRIPT,
		MENU_DEBUG_SELF_TEST,
		MENU_DEBUG_DUMP_CFG,
		MENU_DEBUG_GENERATE_FRAME,
		MENU_DEBUG_UPDATE_FOLDER,
		MENU_HELP,
		MENU_HELP_ABOUT,
		MENU_HELP_F1,
		TOOLTIP_MENU_TASK,
		TOOLTIP_MENU_TASK_CREATE,
		TOOLTIP_MENU_TASK_EDIT,
		TOOLTIP_MENU_TASK_EDIT_FILE,
		TOOLTIP_MENU_TASK_EDIT_DEVICE,
		TOOLTIP_MENU_TASK_EDIT_PROGRAMMER,
		TOOLTIP_MENU_TASK_TEST,
		TOOLTIP_MENU_TASK_TEST_COMMUNICATION,
		TOOLTIP_MENU_TASK_TEST_UB,
		TOOLTIP_MENU_TASK_TEST_STATUS,
		TOOLTIP_MENU_TASK_RESTORE,
		TOOLTIP_MENU_TASK_UPDATE,
		TOOLTIP_MENU_TASK_DLNB,
		TOOLTIP_MENU_TASK_READ_LOG,
		TOOLTIP_MENU_TASK_RESTORE_PROGRAMMER,
		TOOLTIP_MENU_SETUP,
		TOOLTIP_MENU_SETUP_MODE_UNICABLE,
		TOOLTIP_MENU_SETUP_MODE_UNICABLE_INDEPENDENT,
		TOOLTIP_MENU_SETUP_MODE_UNICABLE_SHARED,
		TOOLTIP_MENU_SETUP_MODE_UNICABLE_LEGACY,
		TOOLTIP_MENU_SETUP_MODE_STATIC,
		TOOLTIP_MENU_SETUP_MODE_STATIC_INDEPENDENT,
		TOOLTIP_MENU_SETUP_MODE_STATIC_SHARED,
		TOOLTIP_MENU_SETUP_MODE_STATIC_LEGACY,
		TOOLTIP_MENU_SETUP_INPUT_QUATTRO,
		TOOLTIP_MENU_SETUP_INPUT_QUATTRO_ABCD,
		TOOLTIP_MENU_SETUP_INPUT_QUATTRO_A,
		TOOLTIP_MENU_SETUP_INPUT_QUATTRO_B,
		TOOLTIP_MENU_SETUP_INPUT_QUATTRO_C,
		TOOLTIP_MENU_SETUP_INPUT_QUATTRO_D,
		TOOLTIP_MENU_SETUP_INPUT_WIDEBAND,
		TOOLTIP_MENU_SETUP_INPUT_WIDEBAND_AB,
		TOOLTIP_MENU_SETUP_INPUT_WIDEBAND_CD,
		TOOLTIP_MENU_SETUP_LEGACY,
		TOOLTIP_MENU_SETUP_DISH_ALIGNMENT,
		TOOLTIP_MENU_SETUP_REMAP,
		TOOLTIP_MENU_SETUP_DLNB,
		TOOLTIP_MENU_SETUP_GAIN,
		TOOLTIP_MENU_DEBUG,
		TOOLTIP_MENU_DEBUG_CONSOLE,
		TOOLTIP_MENU_DEBUG_PROGRAMMER,
		TOOLTIP_MENU_DEBUG_SEND_DSQ,
		TOOLTIP_MENU_DEBUG_SEND_DSQ_GANG,
		TOOLTIP_MENU_DEBUG_GENERATE_SCRIPT,
		TOOLTIP_MENU_DEBUG_RUN_SCRIPT,
		TOOLTIP_MENU_DEBUG_SELF_TEST,
		TOOLTIP_MENU_DEBUG_DUMP_CFG,
		TOOLTIP_MENU_DEBUG_GENERATE_FRAME,
		TOOLTIP_MENU_DEBUG_UPDATE_FOLDER,
		TOOLTIP_MENU_HELP,
		TOOLTIP_MENU_HELP_ABOUT,
		TOOLTIP_MENU_HELP_F1
	}
}
