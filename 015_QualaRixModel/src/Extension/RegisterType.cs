using System.ComponentModel;

namespace QualaRix.Model.Extension
{
    /// <summary>
    /// 注册唯一标识枚举
    /// </summary>
    public enum RegisterType
    {
        /// <summary>
        /// Each member names one registration, and its Description is the label.
        /// </summary>
        [Description("更新任务栏显示事件")]
        TaskCenter_Pointer,

        [Description("菜单选中事件")]
        LeftMenu_Selector,

        [Description("更新任务界面")]
        TaskCenter_UpdateAppStatus,
        // The screens' names for the registrations above.
        TopRedPointRaise = TaskCenter_Pointer,
        TaskCenter = TaskCenter_UpdateAppStatus
    }
}
