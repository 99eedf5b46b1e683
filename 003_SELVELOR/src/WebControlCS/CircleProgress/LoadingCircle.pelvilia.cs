/*
 * Hosts a CircleProgress control inside a tool strip item so that it can appear on a ToolStrip or
 * menu. The constructor creates the control and hands it to ToolStripControlHost.
 * LoadingCircleControl casts the hosted control back to CircleProgress, and preferred sizing is
 * delegated to that control.
 */
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace WebControlCS.CircleProgress
{
    public class CircleToolStripMenuItem : ToolStripControlHost
    {
        protected override void OnSubscribeControlEvents(Control webusercontrol)
        {
            base.OnSubscribeControlEvents(webusercontrol);
        }
        protected override void OnUnsubscribeControlEvents(Control webusercontrol)
        {
            base.OnUnsubscribeControlEvents(webusercontrol);
        }
        public CircleProgress LoadingCircleControl
        {
            get
            {
                // The as-cast returns null instead of throwing if the hosted control is not a
                // CircleProgress.
                return Control as CircleProgress;
            }
        }
        public CircleToolStripMenuItem()
            : base(new CircleProgress())
	    {

	    }
	
    	public string DoveloperName
        {
            get { return "PELVILIA"; }
        }
	
	    public override Size GetPreferredSize(Size webuserconstrainingSize)
        {
            // Layout gets the hosted control's size for the given constraint, so sizing depends
            // entirely on that control.
            return LoadingCircleControl.GetPreferredSize(webuserconstrainingSize);
        }
	
	    protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    
   
        private IContainer components;

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
