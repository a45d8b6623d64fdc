/*
 * Defines an exception that carries a Task and builds its message from that task's status and
 * fault. Constructors that take a Task store it in the Task property, and those without an
 * explicit inner exception use task.Exception as the inner exception. GetTaskErrorMessage turns
 * the status into text: unfinished states give a short status suffix, a successful task is
 * rejected, and every other state gives an error line with the fault message added when one
 * exists.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace Rhythm.Threading.Tasks
{
    [Serializable]
    [DebuggerDisplay("Task.Id = {Task.Id}, Task.Status = {Task.Status}, Task.Method = {Task.DebuggerDisplayMethodDescription}")]
    public class TaskException : Exception
    {
        public Task Task { get; set; }
        public TaskException() : base("An Task Error occured")
        {
        }
        public TaskException(string message) : base(message)
        {
        }
        public TaskException(string message, Exception innerException) : base(message, innerException)
        {

        }
        /// <summary>
        /// GetTaskErrorMessage runs before the base constructor, so a null task raises
        /// ArgumentNullException and a RanToCompletion task raises ArgumentException.
        /// </summary>
        public TaskException(Task task) : base(GetTaskErrorMessage(task), task.Exception)
        {
            Task = task;
        }
        public TaskException(Task task, string errorMessage) : base(errorMessage, task.Exception)
        {
            Task = task;
        }
        /// <summary>
        /// The given innerException takes the place of task.Exception.
        /// </summary>
        public TaskException(Task task, string errorMessage, Exception innerException) : base(errorMessage, innerException)
        {
            Task = task;
        }
        protected TaskException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public static string GetTaskErrorMessage(Task task)
        {
            if (task == null)
            {
                throw new ArgumentNullException("task");
            }
            switch (task.Status)
            {
                case TaskStatus.Created:
                case TaskStatus.WaitingForActivation:
                case TaskStatus.WaitingToRun:
                case TaskStatus.Running:
                case TaskStatus.WaitingForChildrenToComplete:
                    return " (task.Status:" + task.Status.ToString() + ")";
                case TaskStatus.RanToCompletion:
                    throw new ArgumentException("Task are RanToCompletion,no exception to display.", "task");
                case TaskStatus.Faulted:
                // Canceled tasks land here with a null Exception, so they get the message without
                // fault detail.
                default:
                    if (task.Exception != null)
                    {
                        return "An Error occured when executing task (task.Status:" + task.Status.ToString() + ")," + task.Exception.Message;
                    }
                    return "An Error occured when executing task (task.Status:" + task.Status.ToString() + ")";

            }
        }
    }
}
