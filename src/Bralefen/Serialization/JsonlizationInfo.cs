/*
 * Collects, in order, the members a Jsonlizable object wants written or read, each taken from a
 * lambda such as () => field and stored with its name, declared type and JSON key. TakeValue
 * drains the queue, so one instance serves a single pass.
 */
using System;
using System.Linq.Expressions;
using System.Collections.Generic;

namespace Bralefen.Serialization
{
    public class JsonlizationInfo
    {
        public JsonlizationInfo()
        {
            rootName = string.Empty;
        }

        public string rootName { internal get; set; }

        private Queue<JsonlizationInfoPair> m_datas = new Queue<JsonlizationInfoPair>();

        public void AddValue<T>(Expression<Func<T>> expr)
        {
            // The lambda body must be a plain member access; anything else, such as () => a + b,
            // makes this cast throw InvalidCastException.
            MemberExpression memberExpression = (MemberExpression)expr.Body;
            string name = memberExpression.Member.Name;
            Type type = memberExpression.Type;
            m_datas.Enqueue(new JsonlizationInfoPair(name, type));
        }

        public void AddValue<T>(Expression<Func<T>> expr, string jsonName)
        {
            MemberExpression memberExpression = (MemberExpression)expr.Body;
            string name = memberExpression.Member.Name;
            Type type = memberExpression.Type;
            m_datas.Enqueue(new JsonlizationInfoPair(name, type, jsonName));
        }

        /// <summary>
        /// Pairs come out in the order they were added, and once the queue is empty the method
        /// returns false with a null pair.
        /// </summary>
        public bool TakeValue(out JsonlizationInfoPair pair)
        {
            if(m_datas.Count == 0)
            {
                pair = null;
                return false;
            }

            pair = m_datas.Dequeue();
            return true;
        }
    }
}
