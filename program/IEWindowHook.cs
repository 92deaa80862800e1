using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Web;
using System.Threading;



namespace workingTitle
{
    #region - class CustomExceptionHandler -

    class CustomExceptionHandler
    {

        public void Application_ThreadException(Object sender, System.Threading.ThreadExceptionEventArgs args)
        {
        }

        public void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
        }

    } // end class

    #endregion

    #region   - class ListViewColumnSorter  - 
    /// <summary>
    /// This class is an implementation of the 'IComparer' interface.
    /// </summary>
    public class ListViewColumnSorter : System.Collections.IComparer
    {
        // Specifies the column to be sorted 
        public int CurrentColumn = 0;


        /// <summary>
        /// This method is inherited from the IComparer interface.  It compares the two objects passed using a case
        /// insensitive comparison.
        /// </summary>
        /// <param name="x">First object to be compared</param>
        /// <param name="y">Second object to be compared</param>
        /// <returns>The result of the comparison. "0" if equal, negative if 'x' is less than 'y' and positive
        /// if 'x' is greater than 'y'</returns>
        public int Compare(Object x, Object y)
        {

            System.Windows.Forms.ListViewItem listviewX, listviewY;

            listviewX = (System.Windows.Forms.ListViewItem)x;
            listviewY = (System.Windows.Forms.ListViewItem)y;


            if (this.CurrentColumn == 1)
            {
          
                DateTime d1 = DateTime.Parse(listviewX.SubItems[CurrentColumn].Text);
                DateTime d2 = DateTime.Parse(listviewY.SubItems[CurrentColumn].Text);
                return DateTime.Compare(d1, d2) * -1;

            }
            else
            {
                return String.Compare(listviewX.SubItems[CurrentColumn].Text,
                                      listviewY.SubItems[CurrentColumn].Text);

            }

            
        }
    }

    #endregion

    #region  - class IEWindowHook - 
    /// <summary>
    /// NativeWindow class for WebBrowser to catch keystroke events
    /// </summary>
    class IEWindowHook : System.Windows.Forms.NativeWindow
    {

        private System.Windows.Forms.Timer tmrSleep;

        private NewsAggregator fMainForm = null;
        
        public IEWindowHook(NewsAggregator mainForm)
        {
            
            tmrSleep = new System.Windows.Forms.Timer();
            fMainForm = mainForm;
            tmrSleep.Interval = 10;
            tmrSleep.Tick += new EventHandler(tmrSleep_Tick);
        }

        private void tmrSleep_Tick(object sender, EventArgs e)
        {

            tmrSleep.Stop();
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            
            const int WM_KEYUP = 0x101;
            
            const int WM_APPCOMMAND = 0x319;
            const int WM_APPCOMMAND_BROWSER_BACKWARD = 0x0001;
            
            switch (m.Msg)
            {
                case WM_APPCOMMAND:
                    int cmd = ((int)m.LParam >> 16) & 0xFFF;
                    switch (cmd)
                    {
                        case WM_APPCOMMAND_BROWSER_BACKWARD:
                            System.Windows.Forms.MessageBox.Show("WM_APPCOMMAND_BROWSER_BACKWARD");
                            break;

                        default:
                            break;
                    }
                    break;

                case WM_KEYUP:
                    fMainForm.ProcessKey((System.Windows.Forms.Keys)m.WParam.ToInt32());
                    break;


                default:
                    break;
            }


            base.WndProc(ref m);
        }
    }
    #endregion

} // end namespace
