/*
 * Queues member descriptions for binary serialization, each taken from a member-access lambda as
 * in JsonlizationInfo, with an optional length and string kind attached. Pairs come out of
 * TakeValue in the order they were added, and draining empties the queue.
 */
namespace Bralefen.Serialization
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;

    public class SerializationInfo
    {
        private Queue<SerializationInfoPair> m_datas = new Queue<SerializationInfoPair>();

        public void AddValue<T>(Expression<Func<T>> expr)
        {
            // The lambda body must be a member access, or this cast throws InvalidCastException.
            MemberExpression memberExpression = (MemberExpression)expr.Body;
            string name = memberExpression.Member.Name;
            Type type = memberExpression.Type;
            m_datas.Enqueue(new SerializationInfoPair(name, type));
        }

        public void AddValue<T>(Expression<Func<T>> expr, short length)
        {
            MemberExpression memberExpression = (MemberExpression)expr.Body;
            string name = memberExpression.Member.Name;
            Type type = memberExpression.Type;
            // The short length binds to the pair constructor that takes a long, and it is narrowed
            // back to short there.
            m_datas.Enqueue(new SerializationInfoPair(name, type, length));
        }

        public void AddValue<T>(Expression<Func<T>> expr, StringType stringType)
        {
            MemberExpression memberExpression = (MemberExpression)expr.Body;
            string name = memberExpression.Member.Name;
            Type type = memberExpression.Type;
            m_datas.Enqueue(new SerializationInfoPair(name, type, stringType));
        }

        public void AddValue<T>(Expression<Func<T>> expr, StringType stringType, short length)
        {
            MemberExpression memberExpression = (MemberExpression)expr.Body;
            string name = memberExpression.Member.Name;
            // The member's own type is not recorded here, because this pair is always typed as
            // string.
            m_datas.Enqueue(new SerializationInfoPair(name, length, stringType));
        }

        public bool TakeValue(out SerializationInfoPair pair)
        {
            if (m_datas.Count == 0)
            {
                pair = null;
                return false;
            }

            pair = m_datas.Dequeue();
            return true;
        }
    }
}
