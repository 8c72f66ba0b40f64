/*
 * Writes each log line to the console with a fixed prefix, only while the static flag is true.
 */
using System;

namespace LanleVio.Util
{
    class ConsoleUtil
    {
        public static bool flag = true;

        public static void Log(String content)
        {
            //写入日志到Console上
            if (flag)
            {
                Console.WriteLine("--------Log>>>>>> " + content);
            }
        }
    }
}
