/*
 * Extension methods that delete characters the running system forbids in file names or in paths.
 * Each method builds a regex character class from the framework's list of invalid characters and
 * removes every run of matching characters.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace BlogGather
{
    public static class RemoveFileNameInvalidChar
    {
        /// <summary>
        /// 1. 使用 Path.GetInvalidFileNameChars() 方法可以获取当前系统中定义的文件名非法字符
        ///	2. Regex.Escape  方法可以将一个字符串中的正则表达式特殊字符进行转义添加对应的 \\ 符号
        ///	3. 最后一步就好办呀！一个 Regex.Replace 方法就可以轻松处理，然后把得到的结构返回即可，join方法可以将指定的数组合并为字符串。
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string RemoveFileNameInvalidChars(this string source)
        {
            // A null or empty input is returned as it is, without building a regex.
            if (string.IsNullOrEmpty(source)) return source;

            //获取当前系统中定义的文件名非法字符 string
            var filterStr = new string(Path.GetInvalidFileNameChars());
            //创建正则表达式匹配模式，Regex.Escape 主要是为正则表达式中具有特殊意义的字符前添加 \\ 进行转义
            var pattern = string.Format(@"[{0}]+", Regex.Escape(filterStr));
            //正则替换非法字符为空
            return Regex.Replace(source, pattern, "");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string RemovePathInvalidChars(this string source)
        {
            if (string.IsNullOrEmpty(source)) return source;
            // The list of invalid path characters leaves out separators such as \ that the file
            // name list contains, so this method alone keeps them.
            var filterStr = new string(Path.GetInvalidPathChars());
            var pattern = string.Format(@"[{0}]+", Regex.Escape(filterStr));
            return Regex.Replace(source, pattern, "");
        }
    }
}
