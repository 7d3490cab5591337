using System.Drawing;
using System.Windows.Forms;

namespace QualaRix.Setting
{
    /// <summary>
    /// 蒙版：盖住主窗口的半透明灰色窗体，名为 maskform，弹出的菜单和搜索列表按此名关闭它
    /// </summary>
    public class MaskForm : Form
    {
        public MaskForm()
        {
            Form mainForm = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
            FormBorderStyle = FormBorderStyle.None;
            Opacity = .5;
            BackColor = Color.Gray;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            // Named as the lookups spell it: Mono's OpenForms lookup is case-sensitive.
            Name = "maskform";
            if (mainForm != null)
            {
                Size = mainForm.Size;
                Location = mainForm.Location;
            }
        }
    }
}
