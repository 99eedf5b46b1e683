/*
 * Script operations attached to a PDFSubMain window. Each method here returns true at once,
 * without reading its arguments or touching shared state.
 */
namespace htmlpdf
{
using System.Runtime.CompilerServices;

	internal class CScr : COp
	{

		/// <summary>
		/// Hands the owning window to the COp base.
		/// </summary>
		internal CScr( PDFSubMain Htn ) : base( Htn )
		{
			return;
		}

		internal bool AddFormToScript(int CurForm)
		{
			return true;
		}

		internal bool BuildScript( string ScriptLine, bool load )
		{
			return true;
		}

		internal bool BuildWinObject()
		{
			return true;
		}

		internal bool InitScript()
		{
			return true;
		}

		internal bool LoadScript()
		{
			return true;
		}

		internal bool LoadScriptEngine()
		{
			return true;
		}
	}
}  //namespace htmlpdf
