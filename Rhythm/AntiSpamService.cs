/*
 * Rate-limits user actions per key. Each CheckerType pairs a TimeChecker cooldown in seconds with
 * the message reported when a key acts again too soon. Check turns a rejected attempt into an
 * AntiSpamTimeException through ServiceBase.ValidationError, and IsValid returns a plain boolean.
 * Both record the attempt time when the attempt is accepted.
 */
using Rhythm.Data;
using Rhythm.EventSourcing;
using System;

namespace Rhythm
{
    public class AntiSpamService : ServiceBase<AntiSpamService>
    {
        /// <summary>
        /// The cooldowns are 1, 5 and 30 seconds. Each checker keeps its own per-key history, so a
        /// key limited on one action is not limited on the others.
        /// </summary>
        internal readonly CheckerType<long> UserPraiseAnswer = new CheckerType<long>(1, "赞的太神速了，让技能冷却会儿吧 ~_~");
        internal readonly CheckerType<long> UserCreateAnswer = new CheckerType<long>(5, "回答的太神速了，让技能冷却会儿吧 ~_~");
        internal readonly CheckerType<long> UserCreateQuestion = new CheckerType<long>(30, "提问的太神速了，让技能冷却会儿吧 ~_~");

        internal class CheckerType<TKey>
        {
            public CheckerType(double minSeconds, string errorMessage)
            {
                this.Checker = new TimeChecker<TKey>(minSeconds);
                this.ErrorMessage = errorMessage;
            }
            public TimeChecker<TKey> Checker { get; set; }
            public string ErrorMessage { get; set; }

            public void Check(TKey key)
            {
                if (!Checker.IsValid(key))
                    throw ServiceBase.ValidationError<AntiSpamTimeException>(new AntiSpamTimeException(this.ErrorMessage));
            }

            internal bool IsValid(TKey key)
            {
                return Checker.IsValid(key);
            }
        }
    }

    [Serializable]
    public class AntiSpamTimeException : BusinessException
    {
        public AntiSpamTimeException(string errorMessage) : base(errorMessage)
        {
        }
    }
}
