/*
 * Support-mail module that appends an HTML block of game state to the outgoing message body, then
 * passes the message to the base module. It records user and target IDs with their anonymous
 * names, nicks, build, backend settings, and local currency and resource counts for player and
 * enemy. Values from GameData are added only when its instance exists, and the player's nick is
 * also prefixed to the subject.
 */
using System;
using System.Text;
using System.Net.Mail;

using UnityEngine;
using JalleRia.UserSupport;

namespace UserSupportModules
{
    class UserSupportModule_GameInfo : UserSupportModule
    {
        public UserSupportModule_GameInfo()
        {

        }

        public override void FillMail(MailMessage t_Mail)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("<h1>________Game Info________</h1>");
            sb.Append("<div id=\"ud\">");
            AppendInfoLine(ref sb, "User ID", GlobalController.Instance.UserID);
            AppendInfoLine(ref sb, "Anonymous Name", SpecialMath.GenerateAnonymousName(GlobalController.Instance.UserID));
            AppendInfoLine(ref sb, "Gameplay Type", Main.gameplayType.ToString());

            if (!GameData.IsInstanceNull() && GameData.Player != null)
            {
                // An unset nick appears as Unknown, so a subject of Help becomes [Unknown] Help.
                string playerIGN = GameData.Player.IsNickSet ? GameData.Player.Nick : "Unknown";
                AppendInfoLine(ref sb, "Player Nick", playerIGN);
                t_Mail.Subject = t_Mail.Subject.Insert(0, "[" + playerIGN + "] ");
            }
            if (!GameData.IsInstanceNull() && GameData.Enemy != null)
            {
                string enemyIGN = GameData.Enemy.IsNickSet ? GameData.Enemy.Nick : "Unknown";
                AppendInfoLine(ref sb, "Enemy Nick", enemyIGN);
            }

            // The target is listed only when known and different from the reporting user.
            if (Main.PlayerID != null && Main.PlayerID != GlobalController.Instance.UserID)
            {
                AppendInfoLine(ref sb, "Last known target ID", Main.PlayerID);
                AppendInfoLine(ref sb, "Last known t.ID as Anon.", SpecialMath.GenerateAnonymousName(Main.PlayerID));
            }

            AppendInfoLine(ref sb, "Version", VersionInfo.Load().ToString());
            AppendInfoLine(ref sb, "GS Key", GameSparksSettings.ApiKey);
            AppendInfoLine(ref sb, "GS Server", GameSparksSettings.PreviewBuild ? "Preview" : "Live");

            sb.AppendLine("<br>");
            // Missing GameData is reported as unset rather than throwing.
            AppendInfoLine(ref sb, "Local Premium", GameData.IsInstanceNull() ? "unset" : GameData.Premium.ToString());
            AppendInfoLine(ref sb, "Local Might", GameData.IsInstanceNull() ? "unset" : GameData.Might.ToString());
            if (!GameData.IsInstanceNull() && GameData.Player != null)
            {
                // Shown as current/limit, e.g. 40/100.
                AppendInfoLine(ref sb, "Player Local Primary", (GameData.IsInstanceNull() ? "unset" : GameData.Player.Primary.ToString()) + "/" + (GameData.IsInstanceNull() ? "unset" : GameData.Player.PrimaryLimit.ToString()));
                AppendInfoLine(ref sb, "Player Local Secondary", (GameData.IsInstanceNull() ? "unset" : GameData.Player.Secondary.ToString()) + "/" + (GameData.IsInstanceNull() ? "unset" : GameData.Player.SecondaryLimit.ToString()));
            }
            if (!GameData.IsInstanceNull() && GameData.Enemy != null)
            {
                AppendInfoLine(ref sb, "Enemy Local Primary", (GameData.IsInstanceNull() ? "unset" : GameData.Enemy.Primary.ToString()) + "/" + (GameData.IsInstanceNull() ? "unset" : GameData.Enemy.PrimaryLimit.ToString()));
                AppendInfoLine(ref sb, "Enemy Local Secondary", (GameData.IsInstanceNull() ? "unset" : GameData.Enemy.Secondary.ToString()) + "/" + (GameData.IsInstanceNull() ? "unset" : GameData.Enemy.SecondaryLimit.ToString()));
            }

            sb.Append("</div>");

            // Appended so any existing body text is kept; the base call comes after this block is
            // in place.
            t_Mail.Body += sb.ToString();
            base.FillMail(t_Mail);
        }
    }
}
