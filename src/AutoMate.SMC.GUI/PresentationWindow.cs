using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace AutoMate.SMC.GUI
{
    // The window that hosts a panel; a detail page takes the panel's place until it is answered.
    public class PresentationWindow : Window
    {
        #region Variables
        protected UIElement m_MainControl;
        #endregion

        #region Construction
        public PresentationWindow(UIElement Control)
        {
            m_MainControl = Control;
            this.Content = Control;
            if (Control is PropertyUCBase)
                ((PropertyUCBase)Control).BindData();
        }
        #endregion

        #region Detail Pages
        public void ShowDetailPage(PropertyUCBase DetailPage)
        {
            PropertyDetailUCBase detail = DetailPage as PropertyDetailUCBase;
            if (detail != null)
            {
                detail.UpdateClicked += new PropertyDetailUCBase.UpdateClickedDelegate(DetailPage_Answered);
                detail.CancelClicked += new PropertyDetailUCBase.CancelClickedDelegate(DetailPage_Answered);
            }
            this.Content = DetailPage;
        }
        private void DetailPage_Answered()
        {
            this.Close();
        }
        // A close that the owner refuses while a detail page shows brings the main panel back.
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (e.Cancel)
                this.Content = m_MainControl;
        }
        #endregion

        #region Main Window
        public delegate void ShowMainWindowDelegate();
        public delegate void HideMainWindowDelegate();
        public event ShowMainWindowDelegate ShowMainWindow;
        public event HideMainWindowDelegate HideMainWindow;

        // Minimizing the dialog hides the application behind it; restoring it shows the application again.
        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);
            if (this.WindowState == WindowState.Minimized)
            {
                if (HideMainWindow != null)
                    HideMainWindow();
            }
            else if (ShowMainWindow != null)
                ShowMainWindow();
        }
        #endregion
    }
}
