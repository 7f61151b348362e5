/*
 * A non-generic Stack that accepts only items of type T. It calls overridable hooks after each
 * push, peek and pop, so subclasses can react to changes in the stack.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace LanvaVan.Utils.Collections
{
    public class GenericStack<T> : Stack
    {
        public GenericStack()
        {
        }

        public GenericStack(int initialCapacity)
            : base(initialCapacity)
        {
        }

        public GenericStack(ICollection col)
            : base(col)
        {
        }

        public override void Push(object obj)
        {
            // A null object fails the is-test and throws, as does any value that is not a T.
            if (obj is T)
                Push((T)obj);
            else
                throw new ArgumentException("Object has incorrect type");
        }

        public void Push(T latestValue)
        {
            // base.Push runs Stack's own code directly, so it does not loop back into the override
            // above.
            base.Push(latestValue);
            OnPush(latestValue);
        }

        protected virtual void OnPush(T item)
        { }

        public new T Peek()
        {
            T val = (T)base.Peek();
            OnPeek(val);
            return (val);
        }

        protected virtual void OnPeek(T item)
        { }

        public new T Pop()
        {
            T latestValue = (T)base.Pop();
            OnPop(latestValue);
            return (latestValue);
        }

        protected virtual void OnPop(T latestValue)
        { }
    }
}
