/*
 * User-edit event carrying an Entry with the submitted values: name, disable flag, role ids, and a
 * clear-text password that JSON serialization skips.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Rhythm.Membership;

namespace Rhythm
{
    public class UserEditEvent : Event
    {
        public Entry UserEntry { get; set; }

        public override string Message
        {
            // Name and id come from the Entry itself, not from Entry.User, so the message shows
            // the submitted values.
            get { return StringUtility.Format("编辑用户 {0}({1}) ", UserEntry.Name, UserEntry.UserId.ToStringInvariant()); }
        }

        public class Entry
        {
            public User User { get; set; }

            public virtual int UserId { get; set; }

            [Display(Name = "姓名")]
            public virtual string Name { get; set; }

            public int[] RoleIds { get; set; }

            [Display(Name = "是否停用")]
            public bool Disable { get; set; }

            [Display(Name = "密码")]
            [JsonIgnore]
            public string PasswordClearText { get; set; }
        }
    }
}
