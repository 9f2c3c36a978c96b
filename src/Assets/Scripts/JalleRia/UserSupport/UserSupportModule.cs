using System.Net;
using System.Net.Mail;
using System.Text;

namespace JalleRia.UserSupport
{
    /// <summary>
    /// A part of the bug report: each module registered with DebugCore.AddUserSupportModule adds what it knows to the mail.
    /// </summary>
    public abstract class UserSupportModule
    {
        public virtual void FillMail(MailMessage t_Mail)
        {
        }

        protected static void AppendInfoLine(ref StringBuilder t_Builder, string t_Label, string t_Value)
        {
            t_Builder.Append("<b>");
            t_Builder.Append(WebUtility.HtmlEncode(t_Label));
            t_Builder.Append(":</b> ");
            t_Builder.Append(WebUtility.HtmlEncode(t_Value ?? "null"));
            t_Builder.AppendLine("<br>");
        }
    }
}
