/*
 * A combo box that treats a plain Enter key as a command: it raises EnterPressed with itself as
 * sender and swallows the key, while all other keys get normal ComboBox handling.
 */
using System.Windows.Forms;
using CMisc = htmlpdf.CMisc;

namespace SELVELOR
{
	internal class TlbComboBox:System.Windows.Forms.ComboBox
	{
		bool OurPrintf(params object[] msg)
		{
			return CMisc.StcPrintf(msg);
		}
		public TlbComboBox():base()				
		{
        }
		
        internal bool locked=true;

        public delegate void DgtEnterPressed(System.Windows.Forms.Control Sender);
      
        DgtEnterPressed hq;
        public event DgtEnterPressed EnterPressed
        {
            add { hq += value; }
            remove { hq -= value; }
        }
		
		/// <summary>
		/// Only Enter with no modifier matches; returning true marks it handled even when nobody
		/// subscribes.
		/// </summary>
		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, Keys keys)
		{
            if (keys == (Keys.Enter))
            {
                if (hq != null)
                {
                    hq(this);
                }
               return true;
			}
		    return base.ProcessCmdKey(ref msg,keys);
		}
	
    }
}
