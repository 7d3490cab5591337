/*
 * Borderless WinForms window that is used in three ways. It can be a modal dialog wrapping a
 * DialogBase built from a DialogModel, a modeless popup placed relative to a parent form over a
 * newly shown mask form, or a screen-centred holder for a user control. It also carries a hover
 * check: on mouse move, a pool thread waits and then closes the help form cached under
 * DialogHelpForm once the cursor is outside its bounds. Forms and controls are shared with other
 * code through DataCache keys.
 */
using QualaRix.Default;
using QualaRix.Model;
using QualaRix.Model.Service;
using QualaRix.Service;
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace QualaRix
{
    public class ShowDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// Static, so ThreadProc runs one at a time across every instance.
        /// </summary>
        private readonly static Object Lock = new Object();

        public ShowDialog(DialogModel model)
        {
            InitializeComponent();
            // Takes the first open form as the main window. If it is not a MainForm, mainForm is
            // null, no owner is set and the dialog is shown without one.
            var mainForm = Application.OpenForms[0] as MainForm;

            if (mainForm != null)
            {
                this.Owner = mainForm;
            }
            this.StartPosition = FormStartPosition.CenterParent;
            // Painting the background in the transparency key colour makes it see-through, so only
            // DialogBase is visible.
            this.BackColor = Color.Red;
            this.TransparencyKey = Color.Red;
            DialogBase controlForm = new DialogBase(model);
            // Cached so other code can reach the dialog content while it is open.
            Model.DataCache<DialogBase>.AddCache(DataCacheKey.DialogBase, controlForm);
            this.Controls.Add(controlForm);
            if (mainForm != null && mainForm.alphaForm != null)
            {
                if (mainForm.alphaForm.Visible)
                {
                    // The overlay is hidden now and shown again from another thread after 100 ms.
                    // BeginInvoke marshals Show back onto the UI thread, which by then is inside
                    // the modal ShowDialog call below.
                    mainForm.alphaForm.Hide();
                    ThreadStart thread = delegate
                    {
                        Thread.Sleep(100);
                        this.BeginInvoke(new MethodInvoker(() =>
                        {
                            mainForm.alphaForm.Show();
                        }));
                    };
                    new Thread(thread).Start();
                }
            }

            // Blocks the constructor until the dialog is dismissed.
            this.ShowDialog(mainForm);

            // Both OK and Cancel lead to Close; any other result leaves the form as ShowDialog
            // left it.
            if (this.DialogResult == System.Windows.Forms.DialogResult.Cancel)
            {
                this.Close();
            }
            else if (this.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                this.Close();
            }

        }


        public ShowDialog(UserControl control, Form parentForm, int locationTop, int locationRight)
        {
            InitializeComponent();
            this.Init(control);
            if (control.Tag != null)
            {
                this.Tag = control.Tag;
                this.Name = control.Tag.ToString();
            }
            // The mask is shown owned by the parent before this popup, so it sits under the popup.
            QualaRix.Setting.MaskForm maskForm = new QualaRix.Setting.MaskForm();
            maskForm.Show(parentForm);
            this.StartPosition = FormStartPosition.Manual;
            Point point = parentForm.Location;
            // X is measured back from the parent's right edge and Y down from its top. Example:
            // parent at (100, 50), width 800, locationTop 300, locationRight 40 gives (600, 90).
            int positionX = parentForm.Width - locationTop + point.X;
            int positionY = point.Y + locationRight;
            point.X = positionX;
            point.Y = positionY;
            this.Location = point;
            BringToFront();
            this.Show(parentForm);
        }


        public ShowDialog(UserControl control)
        {
            InitializeComponent();
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Size = control.Size;
            this.Controls.Add(control);
        }
        /// <summary>
        /// Closes this window and then any open form named "maskform".
        /// </summary>
        public void CloseForm()
        {
            this.Close();
            Form maskForm = Application.OpenForms["maskform"];
            if (maskForm != null)
            {
                maskForm.Close();
            }
        }

        /// <summary>
        /// Cursor position taken as the baseline: recorded in Init and updated when the help form
        /// is closed.
        /// </summary>
        int mouseX = 0;
        int mouseY = 0;
        int currentMouseX = 0;
        int currentMouseY = 0;
        /// <summary>
        /// 鼠标移动事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowDialog_MouseMove(object sender, MouseEventArgs e)
        {
            // Work goes to the thread pool so that the UI thread is not held during the 500 ms
            // wait in ThreadProc.
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ThreadProc));
        }

        private void ThreadProc(Object state)
        {
            lock (Lock)
            {
                currentMouseX = Cursor.Position.X;
                currentMouseY = Cursor.Position.Y;
                // Does nothing unless the cursor has moved away from the baseline.
                if (!(mouseX == currentMouseX && mouseY == currentMouseY))
                {
                    // Waits half a second and re-reads the cursor, so a short pass outside does
                    // not count on its own.
                    Thread.Sleep(500);
                    currentMouseX = Cursor.Position.X;
                    currentMouseY = Cursor.Position.Y;

                    var showDialogHelpForm = Model.DataCache<ShowDialog>.GetCache(DataCacheKey.DialogHelpForm);

                    if (showDialogHelpForm != null)
                    {
                        // The comparisons are strict, so a cursor exactly on the form's edge
                        // counts as outside.
                        if (!(currentMouseX > showDialogHelpForm.Location.X && currentMouseX < showDialogHelpForm.Location.X + showDialogHelpForm.Width && currentMouseY > showDialogHelpForm.Location.Y && currentMouseY < showDialogHelpForm.Location.Y + showDialogHelpForm.Height))
                        {
                            showDialogHelpForm.Close();
                            Model.DataCache<ShowDialog>.RemoveCache(DataCacheKey.DialogHelpForm);
                            // The baseline moves only here, after the help form has been closed.
                            mouseX = currentMouseX;
                            mouseY = currentMouseY;
                        }
                        else
                        {
                            currentMouseX = Cursor.Position.X;
                            currentMouseY = Cursor.Position.Y;
                        }
                    }
                }
            }
        }


        private void Init(UserControl control)
        {
            // White is used as the transparency key, so white areas of the hosted control show
            // through.
            this.BackColor = Color.White;
            this.TransparencyKey = Color.White;
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Size = control.Size;
            // Any existing content is removed before the single control is added.
            this.Controls.Clear();
            // Records the cursor position as the baseline the hover check compares against.
            mouseX = Cursor.Position.X;
            mouseY = Cursor.Position.Y;
            this.Controls.Add(control);
        }




        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // The standard disposal pattern: the designer container is released only when
            // disposing managed resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ShowDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(69, 64);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ShowDialog";
            this.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.ResumeLayout(false);

        }
        #endregion
    }
}
