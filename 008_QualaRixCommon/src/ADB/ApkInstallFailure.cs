/*
 * Lists Android package-install failure codes as enum members, each paired through a
 * DescriptionAttribute with a Chinese text that code can read by reflection to show the user. No
 * member overrides its number, so values run from 0 in declaration order.
 */
using System.ComponentModel;

namespace QualaRix.Common.ADB
{
    /// <summary>
    /// Inserting or reordering members changes the numbers of every later member, which breaks any
    /// stored or cast integer values.
    /// </summary>
    public enum ApkInstallFailure
    {
        /// <summary>
        /// Holding value 0, this member is also what default(ApkInstallFailure) and an unset field
        /// yield, not DEFAULT.
        /// </summary>
        [Description("安装被取消")]
        INSTALL_CANCELED_BY_USER,
        [Description("程序已经存在")]
        INSTALL_FAILED_ALREADY_EXISTS,
        [Description("无效的APK")]
        INSTALL_FAILED_INVALID_APK,
        [Description("无效的链接")]
        INSTALL_FAILED_INVALID_URI,
        [Description("没有足够的存储空间")]
        INSTALL_FAILED_INSUFFICIENT_STORAGE,
        [Description("已存在同名程序")]
        INSTALL_FAILED_DUPLICATE_PACKAGE,
        [Description("要求的共享用户不存在")]
        INSTALL_FAILED_NO_SHARED_USER,
        [Description("版本不能共存")]
        INSTALL_FAILED_UPDATE_INCOMPATIBLE,
        [Description("需求的共享用户签名错误")]
        INSTALL_FAILED_SHARED_USER_INCOMPATIBLE,
        [Description("需求的共享库已丢失")]
        INSTALL_FAILED_MISSING_SHARED_LIBRARY,
        [Description("需求的共享库无效")]
        INSTALL_FAILED_REPLACE_COULDNT_DELETE,
        [Description("dex优化验证失败")]
        INSTALL_FAILED_DEXOPT,
        [Description("系统版本过旧")]
        INSTALL_FAILED_OLDER_SDK,
        [Description("存在同名的内容提供者")]
        INSTALL_FAILED_CONFLICTING_PROVIDER,
        [Description("系统版本过新")]
        INSTALL_FAILED_NEWER_SDK,
        [Description("调用者不被允许测试的测试程序")]
        INSTALL_FAILED_TEST_ONLY,
        [Description("包含的本机代码不兼容")]
        INSTALL_FAILED_CPU_ABI_INCOMPATIBLE,
        [Description("使用了一个无效的特性")]
        CPU_ABIINSTALL_FAILED_MISSING_FEATURE,
        [Description("SD卡访问失败")]
        INSTALL_FAILED_CONTAINER_ERROR,
        [Description("无效的安装路径")]
        INSTALL_FAILED_INVALID_INSTALL_LOCATION,
        [Description("SD卡不存在")]
        INSTALL_FAILED_MEDIA_UNAVAILABLE,
        [Description("系统问题导致安装失败")]
        INSTALL_FAILED_INTERNAL_ERROR,
        [Description("已经安装更高级应用")]
        INSTALL_FAILED_VERSION_DOWNGRADE,
        /// <summary>
        /// Being last, DEFAULT takes value 23, one past the 23 specific codes above it.
        /// </summary>
        [Description("未知错误")]
        DEFAULT,
    }
}
