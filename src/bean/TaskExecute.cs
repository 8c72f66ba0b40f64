/*
 * Keeps one lazily created instance that runs actions on thread-pool tasks, either at once or
 * after a blocking delay.
 */
using LanleVio.Util;
using System;
using System.Threading.Tasks;

namespace LanleVio.bean
{
    class TaskExecute
    {
        private static TaskExecute task;
        private TaskExecute()
        { }

        public static TaskExecute getInstance()
        {
            if (task == null)
                task = new TaskExecute();
            return task;

        }

        /// <summary>
        /// Sleeps delayTime milliseconds on the pool thread and then runs the action; any
        /// exception, including one from the action, is caught and its stack trace logged.
        /// </summary>
        public void DelayExecute(int delayTime,Action action)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    System.Threading.Thread.Sleep(delayTime);
                    action.Invoke();
                }
                catch (Exception e)
                {
                    ConsoleUtil.Log(e.StackTrace.ToString());
                }
            });
        }
        /// <summary>
        /// Exceptions here are not caught; they end up on the started task, which is not kept.
        /// </summary>
        public void Execute(Action action)
        {
            Task.Factory.StartNew(() =>
            {
                action.Invoke();
            });
        }
    }
}
