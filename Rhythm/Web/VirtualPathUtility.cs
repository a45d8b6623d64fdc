/*
 * Maps application-relative URLs onto the web root and normalizes and joins path segments with
 * forward slashes. WebRoot is copied from HttpRuntimeEx.Default when the class is initialized.
 * CombineWithWebRoot prefixes "~/" and delegates to Combine, which normalizes each later segment
 * through FormatDirectorySeparator.
 */
using Microsoft.AspNetCore.Http;
using System;

namespace Rhythm.Web
{
    public class VirtualPathUtility
    {
      

        public static readonly string WebRoot = HttpRuntimeEx.Default.WebRoot;





        /// <summary>
        /// With the default root "/", "~/a/b" becomes "/a/b" and "Attachments/x.png" becomes
        /// "/Attachments/x.png". Anything else, such as "/a" or "img/a.png", is returned unchanged.
        /// </summary>
        public static string MapWebRoot(string scUrl)
        {
            if (scUrl == null)
            {
                return null;
            }
            if (scUrl.Length >= 2 && scUrl[0] == '~' && scUrl[1] == '/')
            {
                return VirtualPathUtility.WebRoot + scUrl.Substring(2);
            }
            else if (scUrl.StartsWith("Attachments/"))
            {
                return VirtualPathUtility.WebRoot + scUrl;
            }
            return scUrl;
        }
        /// <summary>
        /// 统一把"\"换成"/"，并去除多余的"/"。
        /// </summary>
        /// <param name="path">物理路径</param>
        /// <returns></returns>
        public static string FormatDirectorySeparator(string path)
        {
            string t = path;
            while (true)
            {
                // One pass turns "a///b" into "a//b", because Replace works on non-overlapping
                // pairs, so the loop repeats until a pass changes nothing and "a/b" results.
                string s = t.Replace('\\', '/').Replace("//", "/");
                if (s == t)
                {
                    return s;
                }
                else
                {
                    t = s;
                }
            }
        }


        /// <summary>
        /// 把多个路径组合成一个路径,并在中间以"/"连接
        /// </summary>
        /// <param name="paths">要组合的各部分路径</param>
        /// <returns>组合后的路径</returns>
        public static string CombineWithWebRoot(params string[] paths)
        {
            // For ("a", "b") the array passed on is {"~/", "a", "b"}, so the result keeps the "~/"
            // prefix and still needs MapWebRoot to become a site path.
            string[] arr = new string[paths.Length + 1];
            arr[0] = "~/";
            Array.Copy(paths, 0, arr, 1, paths.Length);
            return Combine(arr);
        }
        /// <summary>
        /// 把多个路径组合成一个路径,并在中间以"/"连接
        /// </summary>
        /// <param name="paths">要组合的各部分路径</param>
        /// <returns>组合后的路径</returns>
        public static string Combine(params string[] paths)
        {
            // The first segment is kept as given, without normalization, and at least one segment
            // is required.
            string c = paths[0];
            for (int i = 1; i < paths.Length; i++)
            {
                string path = FormatDirectorySeparator(paths[i]);
                // A slash is added unless StringUtility.EndsWidth holds for the previous segment
                // as passed in, not for the normalized text already appended.
                c += (StringUtility.EndsWidth(paths[i - 1], '/') ? path : "/" + path);
            }
            return c;
        }


    }
}
