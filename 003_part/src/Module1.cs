/*
 * Declares the native entry points the plug-in calls, from the C runtime, Win32 and the host's
 * F_Api functions, along with small managed helpers built on them. F_ApiInitialize is the start.
 * It hooks assembly resolution so dependent DLLs load from beside this assembly, then initializes
 * the static pluginApp and sends notification 109 to the host. FindAdjacentElementId and
 * ResolveComponentId walk the host's object graph through F_ApiGetId. ResolveComponentId clears
 * FA_errno on entry, checks it after its lookups and recurses until it reaches an object of type
 * 512. The PDF-save helper runs on its own thread, polling for a dialog window and then confirming
 * it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using FMPlugin;
using FMPlugin.Dialog;
using FMPlugin.Utilities;

internal unsafe partial class Module1 {
	/// <summary>
	/// Binds the C runtime free from msvcrt with cdecl. The pointer must come from that same
	/// runtime's allocator, and a null pointer is a no-op as the C standard requires.
	/// </summary>
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, EntryPoint = "free", SetLastError = true)]
	internal unsafe static extern void FreeNativeBuffer(sbyte* p0);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void FreeNativeBlock(void* p0, ulong p1);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal unsafe static extern void delete(void* p0, ulong p1);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	internal unsafe static extern void* AllocateNativeBlock(ulong p0);

	/// <summary>
	/// Binds the same msvcrt free entry as FreeNativeBuffer, but typed for void* so untyped blocks
	/// can be released without a cast.
	/// </summary>
	[PreserveSig]
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, EntryPoint = "free", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void FreeNativeMemory(void* p0);

	/// <summary>
	/// Returns a pointer to the first occurrence of p1, converted to char, in the NUL-terminated
	/// string p0, or null if it is absent. Searching for 0 yields a pointer to the terminator.
	/// </summary>
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, EntryPoint = "strchr", SetLastError = true)]
	internal unsafe static extern sbyte* strchr(sbyte* p0, int p1);

	/// <summary>
	/// Counts multibyte characters, not bytes, under the current locale's code page. msvcrt returns
	/// (size_t)-1 on an invalid sequence, which arrives here as ulong.MaxValue.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, EntryPoint = "_mbstrlen", SetLastError = true)]
	internal unsafe static extern ulong _mbstrlen(sbyte* p0);

	/// <summary>
	/// Win32 conversion from UTF-16 to code page p0. p3 is the source length, where -1 means
	/// NUL-terminated and the terminator is counted. Passing 0 for p5 returns the required byte
	/// count without writing anything.
	/// </summary>
	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("kernel32", CallingConvention = CallingConvention.Cdecl, EntryPoint = "WideCharToMultiByte", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern int WideCharToMultiByte(uint p0, uint p1, char* p2, int p3, sbyte* p4, int p5, sbyte* p6, int* p7);

	/// <summary>
	/// Converts from code page p0 into UTF-16. As with WideCharToMultiByte, a p5 of 0 asks only for
	/// the needed length in chars. A return of 0 means failure, with the reason in the last error.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[DllImport("kernel32", CallingConvention = CallingConvention.Cdecl, EntryPoint = "MultiByteToWideChar", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern int MultiByteToWideChar(uint p0, uint p1, sbyte* p2, int p3, char* p4, int p5);

	/// <summary>
	/// Returns a C runtime pseudo-random integer from 0 to RAND_MAX.
	/// </summary>
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, EntryPoint = "rand", SetLastError = true)]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int rand();

	/// <summary>
	/// Closes a stream opened by _wfopen_s and returns 0 on success. The _iobuf pointer must not be
	/// used after this call.
	/// </summary>
	[PreserveSig]
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, EntryPoint = "fclose", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int fclose(_iobuf* p0);

	/// <summary>
	/// Writes p2 items of p1 bytes each and returns the number of complete items written, so a
	/// result below p2 means the write stopped early.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, EntryPoint = "fwrite", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern ulong fwrite(void* p0, ulong p1, ulong p2, _iobuf* p3);

	/// <summary>
	/// Pushes the stream's buffered output to the operating system, returning 0 on success or EOF
	/// on failure.
	/// </summary>
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, EntryPoint = "fflush", SetLastError = true)]
	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern int fflush(_iobuf* p0);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[DllImport("fdk", CallingConvention = CallingConvention.Cdecl)]
	internal static extern int F_ApiGetInt(uint p0, uint p1, int p2);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal static extern int F_ApiClose(uint p0, int p1);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal static extern int F_ApiModelessDialog(int p0, uint p1);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	internal unsafe static extern int F_ApiAlert(byte* p0, int p1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[PreserveSig]
	internal unsafe static extern uint F_ApiOpenResource(int p0, byte* p1);

	/// <summary>
	/// Both calls in this file pass 1 as p1, for notifications 34 and 109.
	/// </summary>
	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[DllImport("fdk", CallingConvention = CallingConvention.Cdecl)]
	internal static extern int F_ApiNotification(int p0, int p1);

	/// <summary>
	/// Writes the temp directory, ending in a backslash, into p1, which holds p0 chars. It returns
	/// the length written without the NUL, or the needed size if p0 is too small, or 0 on failure.
	/// </summary>
	[PreserveSig]
	[DllImport("kernel32", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetTempPathW", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern uint GetTempPathW(uint p0, char* p1);

	/// <summary>
	/// Formats the broken-down time p3 with format p2 into p1, which holds p0 wide chars. It
	/// returns the count written, or 0 if the result would not fit.
	/// </summary>
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, EntryPoint = "wcsftime", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern ulong wcsftime(char* p0, ulong p1, char* p2, tm* p3);

	/// <summary>
	/// Converts the 64-bit time_t at p1 into local broken-down time in p0. It returns 0 on success,
	/// or an errno value with p0 filled with invalid values.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, EntryPoint = "_localtime64_s", SetLastError = true)]
	[PreserveSig]
	internal unsafe static extern int _localtime64_s(tm* p0, long* p1);

	/// <summary>
	/// Returns seconds since the Unix epoch and also stores them at p0 when p0 is not null.
	/// </summary>
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, EntryPoint = "_time64", SetLastError = true)]
	internal unsafe static extern long _time64(long* p0);

	/// <summary>
	/// Bound to strrchr: returns a pointer to the last occurrence of p1 in p0, or null. The managed
	/// strrchr wrapper below forwards to it.
	/// </summary>
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, EntryPoint = "strrchr", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	internal unsafe static extern sbyte* FindLastCharacter(sbyte* p0, int p1);

	/// <summary>
	/// Opens the wide-char path p1 with mode p2 and stores the stream in *p0. It returns 0 on
	/// success, or an errno value on failure, in which case *p0 is left null.
	/// </summary>
	[PreserveSig]
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, EntryPoint = "_wfopen_s", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int _wfopen_s(_iobuf** p0, char* p1, char* p2);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void F_ApiSetProps(uint p0, uint p1, F_PropValsT* p2);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal static extern F_PropValsT F_ApiGetProps(uint p0, uint p1);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern uint F_ApiNewAnchoredFormattedObject(uint p0, int p1, byte* p2, F_TextLocT* p3);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal unsafe static extern void F_ApiDeallocateElementCatalogEntries(F_ElementCatalogEntriesT* p0);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal static extern F_ElementCatalogEntriesT F_ApiGetElementCatalog(uint p0);

	[PreserveSig]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern uint F_ApiNewSeriesObject(uint p0, int p1, uint p2);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal unsafe static extern int F_ApiFcodes(int p0, int* p1);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal unsafe static extern void F_ApiDeallocateMetrics(F_MetricsT* p0);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	internal static extern F_MetricsT F_ApiGetMetrics(uint p0, uint p1, int p2);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal static extern F_TextLocT F_ApiGetTextLoc(uint p0, uint p1, int p2);

	[PreserveSig]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern F_CompareRetT F_ApiCompare(uint p0, uint p1, int p2, byte* p3, byte* p4, byte* p5, int p6);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal unsafe static extern uint F_ApiNewNamedObject(uint p0, int p1, byte* p2);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal unsafe static extern void F_ApiDeallocateInts(F_IntsT* p0);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	internal unsafe static extern F_PropValsT F_ApiGetTextProps(uint p0, F_TextLocT* p1);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal unsafe static extern void F_ApiSetTextPropVal(uint p0, F_TextRangeT* p1, F_PropValT* p2);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal unsafe static extern void F_ApiDeallocateVal(F_TypedValT* p0);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	internal unsafe static extern void F_ApiSetString(uint p0, uint p1, int p2, byte* p3);

	/// <summary>
	/// As with F_ApiOpen, F_ApiSave and F_ApiImport, it takes a parameter list p1 and writes the
	/// address of a returned list through the double pointer p2.
	/// </summary>
	[PreserveSig]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int F_ApiUpdateBook(uint p0, F_PropValsT* p1, F_PropValsT** p2);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	internal static extern F_PropValsT F_ApiGetUpdateBookDefaultParams();

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	internal unsafe static extern int F_ApiDeleteText(uint p0, F_TextRangeT* p1);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("fdk", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void F_ApiUndoEndCheckPoint(uint p0);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	internal unsafe static extern void F_ApiUndoStartCheckPoint(uint p0, byte* p1);

	/// <summary>
	/// Delivers a retrieved message to its window procedure and returns that procedure's result.
	/// TranslateMessage normally runs first so that key messages also produce character messages.
	/// </summary>
	[DllImport("user32", CallingConvention = CallingConvention.Cdecl, EntryPoint = "DispatchMessageW", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern long DispatchMessageW(tagMSG* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("user32", CallingConvention = CallingConvention.Cdecl, EntryPoint = "TranslateMessage", SetLastError = true)]
	[PreserveSig]
	internal unsafe static extern int TranslateMessage(tagMSG* p0);

	/// <summary>
	/// Checks the calling thread's queue without blocking. Flags in p4, such as PM_REMOVE, decide
	/// whether a found message is taken off the queue, and a nonzero return means a message was
	/// found.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32", CallingConvention = CallingConvention.Cdecl, EntryPoint = "PeekMessageW", SetLastError = true)]
	internal unsafe static extern int PeekMessageW(tagMSG* p0, HWND__* p1, uint p2, uint p3, uint p4);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal static extern int F_ApiPopClipboard();

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal static extern int F_ApiPaste(uint p0, int p1);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal static extern int F_ApiCut(uint p0, int p1);

	[PreserveSig]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int F_ApiMakeTblSelection(uint p0, uint p1, int p2, int p3, int p4, int p5);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal static extern void F_ApiPushClipboard();

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[PreserveSig]
	internal static extern int F_ApiRedisplay(uint p0);

	[PreserveSig]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int F_ApiReformat(uint p0);

	[PreserveSig]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("fdk", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void F_ApiSetInt(uint p0, uint p1, int p2, int p3);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal unsafe static extern uint F_ApiOpen(byte* p0, F_PropValsT* p1, F_PropValsT** p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[PreserveSig]
	internal unsafe static extern byte* F_StrCopyString(byte* p0);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	internal static extern F_PropValsT F_ApiGetOpenDefaultParams();

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal unsafe static extern int F_ApiCheckStatus(F_PropValsT* p0, int p1);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal unsafe static extern uint F_ApiSave(uint p0, byte* p1, F_PropValsT* p2, F_PropValsT** p3);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal static extern F_PropValsT F_ApiGetSaveDefaultParams();

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal static extern F_TextItemsT F_ApiGetText(uint p0, uint p1, uint p2);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal static extern int F_ApiAddRows(uint p0, uint p1, int p2, int p3);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	internal static extern int F_ApiDeleteRows(uint p0, uint p1, uint p2, int p3);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal unsafe static extern uint F_ApiNewTable(uint p0, byte* p1, int p2, int p3, int p4, int p5, F_TextLocT* p6);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern uint F_ApiNewElementInHierarchy(uint p0, uint p1, F_ElementLocT* p2);

	[PreserveSig]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void F_ApiSetAttributes(uint p0, uint p1, F_AttributesT* p2);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	internal unsafe static extern void* F_Realloc(void* p0, uint p1, uint p2);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal unsafe static extern byte* F_ApiCopyString(byte* p0);

	[PreserveSig]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* F_Alloc(uint p0, uint p1);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal unsafe static extern void F_ApiDeallocateStrings(F_StringsT* p0);

	[PreserveSig]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void F_ApiWrapElement(uint p0, uint p1);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	internal unsafe static extern void F_ApiSetElementRange(uint p0, uint p1, int p2, F_ElementRangeT* p3);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	internal unsafe static extern F_TextLocT F_ApiAddText(uint p0, F_TextLocT* p1, byte* p2);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal unsafe static extern uint F_ApiNewElement(uint p0, uint p1, F_TextLocT* p2);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal static extern void F_ApiSetMetric(uint p0, uint p1, int p2, int p3);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[PreserveSig]
	internal static extern int F_ApiGetMetric(uint p0, uint p1, int p2);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[DllImport("fdk", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void F_ApiSetId(uint p0, uint p1, int p2, uint p3);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	internal unsafe static extern uint F_ApiGetNamedObject(uint p0, int p1, byte* p2);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal unsafe static extern uint F_ApiImport(uint p0, F_TextLocT* p1, byte* p2, F_PropValsT* p3, F_PropValsT** p4);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal unsafe static extern int F_ApiGetPropIndex(F_PropValsT* p0, int p1);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void F_ApiDeallocatePropVals(F_PropValsT* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[PreserveSig]
	internal static extern F_PropValsT F_ApiGetImportDefaultParams();

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal static extern F_ElementRangeT F_ApiGetElementRange(uint p0, uint p1, int p2);

	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal unsafe static extern void F_ApiDeallocateTextItems(F_TextItemsT* p0);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern F_TextItemsT F_ApiGetTextForRange(uint p0, F_TextRangeT* p1, uint p2);

	[PreserveSig]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern F_TextRangeT F_ApiGetTextRange(uint p0, uint p1, int p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[PreserveSig]
	internal unsafe static extern void F_ApiDeallocateAttributes(F_AttributesT* p0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[PreserveSig]
	internal static extern F_AttributesT F_ApiGetAttributes(uint p0, uint p1);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("fdk", CallingConvention = CallingConvention.Cdecl)]
	internal static extern uint F_ApiGetId(uint p0, uint p1, int p2);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[PreserveSig]
	internal unsafe static extern void F_ApiDeallocateString(byte** p0);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern byte* F_ApiGetString(uint p0, uint p1, int p2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[PreserveSig]
	internal static extern int F_ApiAddMenuToMenu(uint p0, uint p1);

	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal static extern int F_ApiAddCommandToMenu(uint p0, uint p1);

	[PreserveSig]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern uint F_ApiDefineAndAddCommand(int p0, uint p1, byte* p2, byte* p3, byte* p4);

	[PreserveSig]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern uint F_ApiDefineAndAddMenu(uint p0, byte* p1, byte* p2);

	/// <summary>
	/// Blocks until handle p0 is signaled or p1 milliseconds pass, with INFINITE waiting without
	/// limit. It returns WAIT_OBJECT_0, WAIT_TIMEOUT or WAIT_FAILED.
	/// </summary>
	[DllImport("kernel32", CallingConvention = CallingConvention.Cdecl, EntryPoint = "WaitForSingleObject", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[PreserveSig]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern uint WaitForSingleObject(void* p0, uint p1);

	/// <summary>
	/// Ends the calling thread from inside the C runtime, which also releases that thread's runtime
	/// data. Code after the call never runs.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[PreserveSig]
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, EntryPoint = "_endthread", SetLastError = true)]
	internal static extern void _endthread();

	/// <summary>
	/// Suspends the calling thread for p0 milliseconds. ejv calls it between window searches.
	/// </summary>
	[DllImport("kernel32", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Sleep", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern void Sleep(uint p0);

	/// <summary>
	/// Sends synchronously: it returns only after the target window procedure has handled the
	/// message, so the caller waits while that window's thread is busy.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SendMessageW", SetLastError = true)]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal unsafe static extern long SendMessageW(HWND__* p0, uint p1, ulong p2, long p3);

	/// <summary>
	/// With null for both p0 and p1, this searches top-level windows in Z order. p2 is the class
	/// name and p3 the title, and a null title matches any window.
	/// </summary>
	[DllImport("user32", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FindWindowExW", SetLastError = true)]
	[PreserveSig]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern HWND__* FindWindowExW(HWND__* p0, HWND__* p1, char* p2, char* p3);

	/// <summary>
	/// Returns s unchanged without dereferencing it, so a null pointer passes straight through.
	/// </summary>
	internal unsafe static CliUtility* PassThroughCliUtility(CliUtility* s) {
		return s;
	}

	internal unsafe static void ReleaseCliUtility(CliUtility* s) {
	}

	/// <summary>
	/// Returns true only when the string is non-empty and Shift_JIS encodes every UTF-16 char in
	/// exactly two bytes. For example, "日本" gives 4 bytes for 2 chars and passes, while "a日" gives
	/// 3 bytes and fails. Any char that Shift_JIS replaces with the single-byte '?' also fails the
	/// test. A null string makes GetByteCount throw ArgumentNullException.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsShiftJisCompatible(string str) {
		int s;
		// GetByteCount runs before the length test. For an empty string it gives 0, which equals 0
		// * 2, so only the Length > 0 clause rejects "".
		if (Encoding.GetEncoding("shift_jis").GetByteCount(str) == str.Length * 2 && str.Length > 0) {
			s = 1;
		}
		else {
			s = 0;
		}
		return (byte)s != 0;
	}

	internal unsafe static CommonUtility* PassThroughCommonUtility(CommonUtility* s) {
		return s;
	}

	internal unsafe static void ReleaseCommonUtility(CommonUtility* s) {
	}

	internal unsafe static DialogManager* PassThroughDialogManager(DialogManager* s) {
		return s;
	}

	internal unsafe static void ReleaseDialogManager(DialogManager* s) {
	}

	/// <summary>
	/// The DialogManager pointer is not read. The only effect is registering notification 34 with
	/// the host.
	/// </summary>
	internal unsafe static void EnableDialogNotification(DialogManager* s) {
		F_ApiNotification(34, 1);
	}

	internal unsafe static void ReleaseFdkLog(FDKLog* s) {
	}

	/// <summary>
	/// Forwards to _localtime64_s, so the result is 0 on success and an errno value otherwise.
	/// </summary>
	internal unsafe static int LocalTime(tm* _Tm, long* _Time) {
		return _localtime64_s(_Tm, _Time);
	}

	internal unsafe static long CurrentTime(long* _Time) {
		return _time64(_Time);
	}

	/// <summary>
	/// Managed name for FindLastCharacter, which binds the C strrchr. It returns null when _Ch does
	/// not occur in _String.
	/// </summary>
	internal unsafe static sbyte* strrchr(sbyte* _String, int _Ch) {
		return FindLastCharacter(_String, _Ch);
	}

	internal unsafe static FDKUtility* PassThroughFdkUtility(FDKUtility* s) {
		return s;
	}

	internal unsafe static void ReleaseFdkUtility(FDKUtility* s) {
	}

	/// <summary>
	/// Looks for the next object after elemId, bounded by stopId. The element's property 1623 is
	/// tried first, then its 1626. After that, each object reached by following property 1622 is
	/// asked for its 1626. Any step that hits stopId ends the search with 0, as does reaching the
	/// end of the 1622 chain. Example: if elemId has neither 1623 nor 1626 but its 1622 object P
	/// has 1626 value Q, the result is Q, or 0 if Q equals stopId.
	/// </summary>
	internal static uint FindAdjacentElementId(uint docId, uint elemId, uint stopId) {
		uint s, t;
		// The 1623 result wins outright when nonzero, and 1626 is then not consulted.
		uint @as = F_ApiGetId(docId, elemId, 1623);
		if (@as != 0) {
			uint by;
			if (@as != stopId) {
				by = @as;
			}
			else {
				by = 0u;
			}
			return by;
		}
		// This is reached only when 1623 gave 0. A nonzero 1626 value is returned directly, with
		// stopId mapped to 0.
		s = F_ApiGetId(docId, elemId, 1626);
		if (s != 0) {
			uint @do;
			if (s != stopId) {
				@do = s;
			}
			else {
				@do = 0u;
			}
			return @do;
		}
		// Starts the chain walk from elemId's 1622 value. elemId itself is not rechecked, since
		// its 1626 value was already 0.
		t = F_ApiGetId(docId, elemId, 1622);
		while (t != 0) {
			// A chain object equal to stopId ends the walk before its own 1626 value is read.
			if (t == stopId) {
				return 0u;
			}
			// The first chain object with a nonzero 1626 value decides the result.
			s = F_ApiGetId(docId, t, 1626);
			if (s != 0) {
				uint id;
				if (s != stopId) {
					id = s;
				}
				else {
					id = 0u;
				}
				return id;
			}
			// Moves one link along 1622. The loop ends only when the chain yields 0 or reaches
			// stopId.
			t = F_ApiGetId(docId, t, 1622);
		}
		return 0u;
	}

	/// <summary>
	/// Writes 0 to property 91 on object 0 of document 0.
	/// </summary>
	internal static void EnableUndoPoint() {
		F_ApiSetInt(0u, 0u, 91, 0);
	}

	/// <summary>
	/// Same call shape as EnableUndoPoint, but it writes property 92.
	/// </summary>
	internal static void DisableUndoPoint() {
		F_ApiSetInt(0u, 0u, 92, 0);
	}

	internal static void EndUndoCheckPoint(uint docId) {
		F_ApiUndoEndCheckPoint(docId);
	}

	/// <summary>
	/// Walks from compId to an object whose property 2329 equals 512, recursing through each
	/// intermediate object. With compId 0, the walk starts at bookId's 491 value. Otherwise an
	/// object whose type is not 512 first tries its 2324 value. Any object then falls back to its
	/// 527 value and, failing that, to its 2325 value. The method returns 0 when a lookup sets
	/// FA_errno, when no candidate exists, or when 2325 leads back to bookId.
	/// </summary>
	internal static uint ResolveComponentId(uint bookId, uint compId, int compType) {
		// Cleared on every call, including each recursive one, so an error left by earlier API
		// calls cannot end this walk.
		FA_errno = 0;
		uint s;
		bool found = false;
		if (compId == 0u) {
			// With no starting component, the first candidate is bookId's 491 value. Its FA_errno
			// is checked in the !found block below.
			s = F_ApiGetId(0u, bookId, 491);
		}
		else if (compType != 512) {
			s = F_ApiGetId(bookId, compId, 2324);
			// An error from the 2324 lookup ends the whole walk at once, before any fallback.
			if (FA_errno != 0) {
				return 0u;
			}
			// found records that 2324 produced a candidate. That skips both the errno check and
			// the 527 and 2325 fallbacks, so the candidate goes straight to the 2329 test.
			found = s != 0u;
			if (!found) {
				s = F_ApiGetId(bookId, compId, 527);
			}
		}
		else {
			// A compId already of type 512 skips 2324 and goes straight to its 527 value.
			s = F_ApiGetId(bookId, compId, 527);
		}
		if (!found) {
			if (FA_errno != 0) {
				return 0u;
			}
			// Only when 527, or 491 for compId 0, gave nothing is 2325 consulted as a last
			// candidate.
			if (s == 0u) {
				s = F_ApiGetId(bookId, compId, 2325);
				// A 2325 value equal to bookId ends the walk with 0 instead of recursing into the
				// book itself.
				if (s == bookId) {
					return 0u;
				}
				if (FA_errno != 0 || s == 0u) {
					return 0u;
				}
			}
		}
		// The candidate's own type decides the outcome. 512 ends the walk; any other value becomes
		// compType for the recursive call, which then tries 2324 on the candidate first. Example:
		// compId C of a non-512 type whose 2324 value D has type 512 returns D after a single 2329
		// check.
		compType = F_ApiGetInt(bookId, s, 2329);
		if (compType == 512) {
			return s;
		}
		return ResolveComponentId(bookId, s, compType);
	}

	/// <summary>
	/// Managed alias for DispatchMessageW, returning the window procedure's result.
	/// </summary>
	internal unsafe static long DispatchMessage(tagMSG* lpMsg) {
		return DispatchMessageW(lpMsg);
	}

	/// <summary>
	/// AssemblyResolve handler. It looks in this assembly's own directory for a file named after
	/// the requested simple name plus ".dll", ignoring version and culture. When the file is absent
	/// it returns null, leaving the request to other handlers or to the normal load failure.
	/// </summary>
	internal static Assembly ResolveAssemblyFromAppDirectory(object sender, ResolveEventArgs args) {
		string text = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
		// AssemblyName strips the display-name parts, so "Foo, Culture=neutral" becomes the file
		// name "Foo.dll".
		string path = new AssemblyName(args.Name).Name + ".dll";
		string text2 = Path.Combine(text, path);
		if (!File.Exists(text2))
		{
			return null;
		}
		// An existing file that is not a valid assembly throws from LoadFrom instead of making the
		// handler return null.
		return Assembly.LoadFrom(text2);
	}

	internal unsafe static void InitializePluginApp(PluginApp* s, HINSTANCE__* hModule) {
	}

	internal unsafe static void ReleasePluginApp(PluginApp* s) {
	}

	/// <summary>
	/// The PluginApp pointer is not read. The method registers notification 109 and always returns
	/// true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool NotifyPluginLoaded(PluginApp* s) {
		F_ApiNotification(109, 1);
		return true;
	}

	/// <summary>
	/// The plug-in's PluginApp, kept for as long as the plug-in is loaded.
	/// </summary>
	internal static PluginApp pluginApp;

	/// <summary>
	/// The plug-in's start, which the host calls after loading it: assemblies beside this one
	/// resolve from here on, then the PluginApp is created and told that the plug-in is loaded.
	/// </summary>
	internal unsafe static void F_ApiInitialize(int initialization) {
		// Registered before the calls below so that any dependent assembly they need resolves
		// through the handler. Each call to F_ApiInitialize adds one more copy of the handler.
		AppDomain.CurrentDomain.AssemblyResolve += ResolveAssemblyFromAppDirectory;
		// Pinning the static field gives the pointer-taking helpers a stable address for the
		// duration of the block.
		fixed (PluginApp* app = &pluginApp) {
			// Marshal.GetHINSTANCE on this module returns the module's load address, which serves
			// as its instance handle.
			InitializePluginApp(app, (HINSTANCE__*)Marshal.GetHINSTANCE(typeof(Module1).Module));
			NotifyPluginLoaded(app);
		}
	}

	internal unsafe static PrjUtility* PassThroughPrjUtility(PrjUtility* s) {
		return s;
	}

	internal unsafe static void HandleSampleDialogNotify(SampleDialog* s, int notification, uint docId, byte* sparm, int iparm) {
	}

	internal unsafe static void InitializeSampleDialog(SampleDialog* s) {
	}

	internal unsafe static void CloseSampleDialog(SampleDialog* s) {
	}

	/// <summary>
	/// Polls until the host's PDF dialog, a top-level window of the standard dialog class
	/// "#32770", exists, confirms it with WM_COMMAND/IDOK, then ends the thread.
	/// </summary>
	internal unsafe static void ejv(SaveAsPdfDialogInputThread* s) {
		HWND__* hWnd;
		// fixed pins the literal, so FindWindowExW receives a NUL-terminated UTF-16 pointer for
		// the whole polling loop.
		fixed (char* dialogClass = "#32770") {
			// There is no timeout. The loop polls every 100 ms until a window of that class
			// exists, and the first match in Z order is taken, even if it is another dialog of the
			// same class.
			while ((hWnd = FindWindowExW(null, null, dialogClass, null)) == null) {
				Sleep(100u);
			}
		}
		// SendMessage returns only after the dialog's thread has processed the command, so the
		// thread ends only after the dialog has reacted.
		SendMessage(hWnd, 0x0111u, 1uL, 0L);
		_endthread();
	}

	/// <summary>
	/// Thread entry taking an untyped argument, which is cast to the input-thread type and passed
	/// to ejv. It never returns normally, because ejv ends the thread with _endthread.
	/// </summary>
	internal unsafe static void SaveAsPdfThreadEntry(void* args) {
		ejv((SaveAsPdfDialogInputThread*)args);
	}

	/// <summary>
	/// Managed alias for SendMessageW, passing all four arguments through unchanged.
	/// </summary>
	internal unsafe static long SendMessage(HWND__* hWnd, uint Msg, ulong wParam, long lParam) {
		return SendMessageW(hWnd, Msg, wParam, lParam);
	}
}
