// Types that Module1 names and that stand in other parts of the plug-in's assembly, in the host's
// FDK headers, in the C runtime and in Win32. Module1 reads no member of any of them, so each is
// empty here.

internal struct F_AttributesT { }
internal struct F_CompareRetT { }
internal struct F_ElementCatalogEntriesT { }
internal struct F_ElementLocT { }
internal struct F_ElementRangeT { }
internal struct F_IntsT { }
internal struct F_MetricsT { }
internal struct F_PropValT { }
internal struct F_PropValsT { }
internal struct F_StringsT { }
internal struct F_TextItemsT { }
internal struct F_TextLocT { }
internal struct F_TextRangeT { }
internal struct F_TypedValT { }

internal struct tm { }
internal struct _iobuf { }
internal struct tagMSG { }
internal struct HWND__ { }
internal struct HINSTANCE__ { }

namespace FMPlugin {
	internal struct PluginApp { }
}

namespace FMPlugin.Dialog {
	internal struct DialogManager { }
	internal struct SampleDialog { }
	internal struct SaveAsPdfDialogInputThread { }
}

namespace FMPlugin.Utilities {
	internal struct CliUtility { }
	internal struct CommonUtility { }
	internal struct FDKLog { }
	internal struct FDKUtility { }
	internal struct PrjUtility { }
}

internal partial class Module1 {
	/// <summary>
	/// The FDK's error code of the last call; 0 means no error.
	/// </summary>
	internal static int FA_errno;
}
