using Microsoft.Practices.Prism.ViewModel;

namespace QualaRix.Model.Server
{
    /// <summary>
    /// 基类
    /// </summary>
    public abstract class BaseModel : NotificationObject
    {
    }
}
