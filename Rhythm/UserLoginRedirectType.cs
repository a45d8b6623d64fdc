/*
 * Reasons for sending a user to log in. The Display name gives the text shown for each reason.
 */
using System.ComponentModel.DataAnnotations;

namespace Rhythm
{
    public enum UserLoginRedirectType
    {
        None = 0,

        /// <summary>
        /// 阅读部室内容需要权限，需要您先登录才能验证权限
        /// </summary>
        [Display(Name = "阅读部室内容需要权限，需要您先登录才能验证权限")]
        RequireDepartmentPermission = 1
    }
}
