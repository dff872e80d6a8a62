/*
 * Exposes the user held by the login window and gates features on that user's numeric Type string.
 * Login, logout and head-image arrival each increase a shared counter, StatusCode, so code that
 * polls it can notice account changes by comparing values. OnUserLogin starts the avatar download,
 * and the download's callback, OnHeadImageChanged, stores the texture. TouchUser keeps the access
 * token apart from the signed-in user.
 */
using System;
using PeldaRel.UI;

namespace PeldaRel.Common
{
    public static class AccountCenter
    {

        public static Evravel.Account.User User
        {
            get => Loginwindow.SigninedUser;
        }

        /// <summary>
        /// True whenever the login window holds a user. LogOut does not clear that user, so IsLogin
        /// depends only on the login window.
        /// </summary>
        public static bool IsLogin { get => User != null; }

        /// <summary>
        /// Change counter that is only ever incremented; its absolute value means nothing, only
        /// whether it differs from a value read earlier.
        /// </summary>
        static int statusCode = 0;
        public static int StatusCode => statusCode;

        public static UnityEngine.Texture2D HeadImage;
        /// <summary>
        /// Expects a signed-in user, because it reads the image key straight from it. The counter
        /// goes up here and again when the thumbnail download finishes.
        /// </summary>
        public static void OnUserLogin()
        {
            EvravelDebug.Log(User?.userName + ", WelCome", "#F36");
            DownloadMgr.DownloadThumbnailAsync(Loginwindow.SigninedUser.uimage, OnHeadImageChanged);
            statusCode++;
        }

        /// <summary>
        /// Clears the stored auto-login token and the cached avatar. The user itself stays in the
        /// login window.
        /// </summary>
        public static void LogOut()
        {
            statusCode++;
            AM3D.Config.SetAutoLoginToken(string.Empty);
            HeadImage = null;
        }



        public static void CheckUserState()
        {
            if (IsLogin)
            {
                OnUserLogin();
            }
        }

        /// <summary>
        /// Replaceable callback. A caller that swaps it out bypasses SaveHeadImage, and then
        /// HeadImage and the counter stop updating on download.
        /// </summary>
        public static Action<UnityEngine.Texture2D> OnHeadImageChanged = SaveHeadImage;
        static private void SaveHeadImage(UnityEngine.Texture2D texture2D)
        {
            HeadImage = texture2D;
            statusCode++;
        }

        /// <summary>
        /// With nobody signed in, it opens the login UI and fails. Types 4 and 3 pass. A Type
        /// string that does not parse as an int fails like any other type, and the tip appears only
        /// when isShowTip is set.
        /// </summary>
        internal static bool AuthParticulary(bool isShowTip)
        {
            if (!IsLogin)
            {
                GlobalCanvas.Singleton.Login();
                return false;
            }

            if (int.TryParse(User.Type, out int userType))
            {
                if (userType == 4) return true;
                if (userType == 3) return true;
            }
            if (isShowTip)
                GlobalCanvas.MessageBox("最少需要特别版才能使用此功能哦");
            return false;
        }

        /// <summary>
        /// Priority 0 needs no login at all. Otherwise type 3 passes for any priority, and other
        /// types pass only on an exact match; for example, priority 4 admits types 4 and 3 but not
        /// 2. Unlike its siblings it never shows a tip.
        /// </summary>
        internal static bool Auth(int priority)
        {
            if (priority == 0)
                return true;
            if (!IsLogin)
            {
                GlobalCanvas.Singleton.Login();
                return false;
            }

            if (int.TryParse(User.Type, out int userType))
            {
                if (userType == 3) return true; // Enterprise
                if (userType == priority) return true;
            }

            return false;
        }

        /// <summary>
        /// Only type 3 passes; every other or unparsable type fails.
        /// </summary>
        internal static bool AuthEnterprise(bool isShowTip)
        {
            if (!IsLogin)
            {
                GlobalCanvas.Singleton.Login();
                return false;
            }

            if (int.TryParse(User.Type, out int userType))
            {
                if (userType == 3) return true; // Enterprise
            }

            if (isShowTip)
                GlobalCanvas.MessageBox("最少需要VIP版才能使用此功能哦");
            return false;
        }

        public static string AccessToken()
        {
            return usertoken;
        }

        /// <summary>
        /// Starts empty. After TouchUser it holds the user's key or null, so callers of AccessToken
        /// may see either.
        /// </summary>
        static string usertoken = "";

        /// <summary>
        /// Anything that is not a EvravelUser, including null, sets the token to null.
        /// </summary>
        public static void TouchUser(object usr)
        {
            usertoken = (usr as Evravel.Account.EvravelUser)?.userkey;
        }

    }
}
