/*
 * Declares P/Invoke entry points into PhTranslateLib.dll and adds one managed helper that turns a
 * string into its Hindi form. The helper uses a two-step protocol. First a length query reports
 * the output size and fills an opaque hint pointer. Then a buffer fetch reads that same hint to
 * write the output. The helper takes its handle from GetHindiTranslator. ReleaseCustomTranslator
 * is declared for handles made by CreateCustomTranslator.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace WebControlCS
{
	public class HindiTranslater
	{
		[DllImport("PhTranslateLib.dll", EntryPoint = "GetHindiTranslator")]
		public static extern IntPtr GetHindiTranslator();

		[DllImport("PhTranslateLib.dll", EntryPoint = "CreateCustomTranslator")]
		public static extern IntPtr CreateCustomTranslator([MarshalAs(UnmanagedType.LPStr)] string szPhoneticTableFilePath);

		[DllImport("PhTranslateLib.dll", EntryPoint = "ReleaseCustomTranslator")]
		public static extern void ReleaseCustomTranslator(IntPtr Translator);

		[DllImport("PhTranslateLib.dll", EntryPoint = "Translate")]
		public static extern int Translate(IntPtr Translator, [MarshalAs(UnmanagedType.LPStr)] string szInput, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder szOutput, int nLen);

		[DllImport("PhTranslateLib.dll", EntryPoint = "TranslateW")]
		public static extern int TranslateW(IntPtr Translator, [MarshalAs(UnmanagedType.LPWStr)] string szInput, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder szOutput, int nLen);

		[DllImport("PhTranslateLib.dll", EntryPoint = "GetTranslatedBufferLength")]
		public static extern int GetTranslatedBufferLength(IntPtr Translator, [MarshalAs(UnmanagedType.LPStr)] string szInput, ref IntPtr ppHint);

		[DllImport("PhTranslateLib.dll", EntryPoint = "GetTranslatedBufferLengthW")]
		public static extern int GetTranslatedBufferLengthW(IntPtr Translator, [MarshalAs(UnmanagedType.LPWStr)] string szInput, ref IntPtr ppHint);

		[DllImport("PhTranslateLib.dll", EntryPoint = "GetTranslatedBuffer")]
		public static extern void GetTranslatedBuffer([MarshalAs(UnmanagedType.LPWStr)] StringBuilder szOutput, ref IntPtr ppHint);

		[DllImport("PhTranslateLib.dll", EntryPoint = "SavePhoneticTable")]
		public static extern bool SavePhoneticTable(IntPtr Translator, [MarshalAs(UnmanagedType.LPStr)] string szFilePath);

		public static string TranslateInHindi(string text)
		{
			IntPtr translator = GetHindiTranslator();
			string input = text;
			IntPtr hint = IntPtr.Zero;
			// Uses the W variant so the input is marshalled as UTF-16. The hint written here is
			// what GetTranslatedBuffer reads, so keep the same variable between the calls.
			int length = GetTranslatedBufferLengthW(translator, input, ref hint);
			// The capacity comes from the reported length, which gives the native side room to
			// write.
			StringBuilder output = new StringBuilder(length);
			GetTranslatedBuffer(output, ref hint);
			return output.ToString();
		}

		public HindiTranslater()
		{
		}
	}
}
