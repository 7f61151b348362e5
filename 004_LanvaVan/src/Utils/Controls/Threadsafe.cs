/*
 * Helpers that let any thread change WinForms controls, tree node text or WPF object properties.
 * Each WinForms helper asks InvokeRequiredEx whether marshalling is needed and which control to
 * marshal through. If it is, the work is queued with BeginInvoke and the helper returns at once;
 * otherwise the setter runs directly on the calling thread. The WPF overload instead uses the
 * object's Dispatcher and waits for the call to finish.
 */
using System;
using System.Windows.Forms;
using System.Windows.Threading;



namespace LanvaVan.Utils.Controls
{
    public static class Threadsafe
    {

       //-------------------------------------------------------
        public delegate void CallMethodDelegate();
        /// <summary>
        /// Delegate shapes for CallMethod; their arguments travel through BeginInvoke's object
        /// array.
        /// </summary>
        public delegate void CallMethodDelegate<T>(T passValue);
        public delegate void CallMethodDelegate<T, T1>(T t, T1 t1);
        public delegate void CallMethodDelegate<T, T1, T2>(T t, T1 t1, T2 t2);

		/// <summary>
		/// Walks from the control up through its form and that form's owner chain, returning true
		/// with the first control that needs invoking. InvokeRequired reports false while no handle
		/// exists in a control's chain, so the walk reaches forms that can answer. If none does,
		/// the first open form is used unless its title is SplashScreen. On false, invoker ends as
		/// null.
		/// </summary>
		public static bool InvokeRequiredEx(Control control, out Control invoker)
        {
            invoker = control;
            while (invoker != null)
            {       
                if (invoker.InvokeRequired)
                {
                    return true;
                }
                if (invoker is Form)
                {
                    invoker = ((Form)invoker).Owner;
                }
                else
                {
                    // For a non-form control this jumps to its containing form, whose Owner is
                    // followed next.
                    invoker = invoker.FindForm();
                }
            }
            // Example: a tree node not yet in a TreeView passes null, skips the loop, and is
            // marshalled through the first open form if that form needs invoking.
            if (Application.OpenForms.Count > 0)
            {
                if(Application.OpenForms[0] != null)
                {
                    if (!Application.OpenForms[0].Text.Equals("SplashScreen"))
                    {
                        if (Application.OpenForms[0].InvokeRequired)
                        {
                            invoker = Application.OpenForms[0];
                            return true;
                        }
                    }
                }
            }
            return false;
        }

    


        //--------------------------------------------------------------------------------------------------
        public static void SetControlChecked(System.Windows.Forms.Control checkableControl, bool checkedState)
        {
            // A null control also fails both tests and gets this ArgumentException.
            if (!(checkableControl is System.Windows.Forms.CheckBox) && !(checkableControl is System.Windows.Forms.RadioButton))
            {
                throw new ArgumentException(string.Format("Threadsafe.SetControlChecked non-checkable control is passed ({0})", checkableControl));
            }

            // Unlike the other setters, this checks only the control's own InvokeRequired, without
            // the owner walk.
            if (checkableControl.InvokeRequired)
            {
                // The bool is boxed into the object array and unboxed by the ThreadSafe setter,
                // matching PassControlDataDelegate's object parameter.
                checkableControl.BeginInvoke(new PassControlDataDelegate(SetControlCheckedThreadSafe), new object[] { checkableControl, checkedState});
                return;
            }
            SetControlCheckedThreadSafe(checkableControl, checkedState);
        }

        /// <summary>
        /// Only CheckBox and RadioButton are handled; the caller has already rejected other types.
        /// </summary>
        private static void SetControlCheckedThreadSafe(Control control, object checkedState)
        {
            if (control is System.Windows.Forms.CheckBox)
            {
                ((CheckBox)control).Checked = (bool)checkedState;
            }
            else if (control is System.Windows.Forms.RadioButton)
            {
                ((RadioButton)control).Checked = (bool)checkedState;
            }
        }

        //------------------------------------------------------------------------------
        public static void SetControlVisible(Control control, bool visible)
        {
            Control invoker;
            if (InvokeRequiredEx(control, out invoker))
            {
                // BeginInvoke is asynchronous, so Visible may not yet have changed when this
                // method returns.
                invoker.BeginInvoke(new PassControlDataDelegate(SetControlVisibleThreadSafe), new object[] { control, visible});
                return;
            }
            SetControlVisibleThreadSafe(control, visible);
        }

        private static void SetControlVisibleThreadSafe(Control control, object visible)
        {
            control.Visible = (bool)visible;
        }

        //------------------------------------------------------------------------------
        public static void SetControlCursor(Control control, Cursor cursor)
        {
            Control invoker;
            if (InvokeRequiredEx(control, out invoker))
            {
                invoker.BeginInvoke(new PassControlDataDelegate(SetControlCursorThreadSafe), new object[] { control, cursor});
                return;
            }
            SetControlCursorThreadSafe(control, cursor);
        }

        private static void SetControlCursorThreadSafe(Control control, object cursor)
        {
            control.Cursor = (Cursor)cursor;
        }

        //------------------------------------------------------------------------------
        public static void SetControlText(Control control, string text)
        {
            Control invoker;
            if (InvokeRequiredEx(control, out invoker))
            {
                invoker.BeginInvoke(new PassControlDataDelegate(SetControlTextThreadSafe), new object[] { control, text});
                return;
            }
            SetControlTextThreadSafe(control, text);
        }

        private static void SetControlTextThreadSafe(Control control, object text)
        {
            control.Text = (string)text;
        }

        //------------------------------------------------------------------------------
        public static void SetTreeNodeText(TreeNode treenode, string text)
        {
            Control invoker;
            if (InvokeRequiredEx(treenode.TreeView, out invoker))
            {
                // The generic delegate type matches SetTreeNodeTextThreadSafe's object-and-string
                // signature.
                invoker.BeginInvoke(new PassControlDataDelegate<string>(SetTreeNodeTextThreadSafe), new object[] { treenode, text});
                return;
            }
            SetTreeNodeTextThreadSafe(treenode, text);
        }

        public static void SetControlProperty(Control control, string propertyName, object value)
        {
            Control invoker;
            if (InvokeRequiredEx(control, out invoker))
            {
                invoker.BeginInvoke(new PassControlPropertyDelegate(SetControlPropertyThreadSafe), new object[] { control, propertyName, value });
                return; 
            }
            SetControlPropertyThreadSafe(control, propertyName, value);
        }

        private static void SetControlPropertyThreadSafe(object control, string propertyName, object value)
        {
            // GetProperty returns null for a name with no public property, so the chained SetValue
            // then throws NullReferenceException. The value must also be assignable to the
            // property's type.
            control.GetType().GetProperty(propertyName).SetValue(control, value, null);
        }

        //---------------------------------------------------------------
        private static void SetTreeNodeTextThreadSafe(object sender, string text)
        {
            ((TreeNode)sender).Text = text;
        }

        //---------------------------------------------------------------
        public static void SetControlEnable(Control control, bool enabled)
        {
            Control invoker;
            if (InvokeRequiredEx(control, out invoker))
            {
                invoker.BeginInvoke(new PassControlDataDelegate(SetControlEnableThreadSafe), new object[] { control, enabled}); 
                return;
            }
            SetControlEnableThreadSafe(control, enabled);
        }

        private static void SetControlEnableThreadSafe(Control control, object enabled)
        {
            control.Enabled = (bool)enabled;
        }

        //---------------------------------------------------------------
        private delegate void PassControlDataDelegate(Control control, object passValue);
        private delegate void PassControlPropertyDelegate(object control, string propertyName, object passValue);
        public delegate void PassControlDataDelegate<T>(object sender, T passValue);


        /// <summary>
        /// Example: SetControl(label, item, 5, Update) runs Update(item, 5) on the UI thread when
        /// label needs invoking, and otherwise runs it immediately.
        /// </summary>
        public static void SetControl<T>(Control control, object sender, T value, PassControlDataDelegate<T> method)
        {
            Control invoker;
            if (InvokeRequiredEx(control, out invoker))
            {
                // control only chooses the thread; method receives sender and value, so it can
                // update anything.
                invoker.BeginInvoke(method, new object[] { sender, value });
                return;
            }
            method.Invoke(sender, value);
        }

        //---------------------------------------------------------------

        public static void CallMethod(this Control control, CallMethodDelegate method)
        {
            // CallMethod is an extension method, so it can be called as control.CallMethod(...).
            // With no arguments, BeginInvoke needs no argument array.
            Control invoker;
            if (InvokeRequiredEx(control, out invoker))
            {
                invoker.BeginInvoke(method);
                return;
            }
            method.Invoke();
        }

        /// <summary>
        /// passValue is carried in the argument array for BeginInvoke and must match T when the
        /// delegate runs.
        /// </summary>
        public static void CallMethod<T>(Control control, CallMethodDelegate<T> method, T passValue)
        {
            Control invoker;
            if (InvokeRequiredEx(control, out invoker))
            {
                invoker.BeginInvoke(method, new object[] { passValue });
                return;
            }
            method.Invoke(passValue);
        }
        //---------------------------------------------------------------
        public static void SetControlProperty(DispatcherObject control, string propertyName, object value)
        {
          
            if (control.Dispatcher.CheckAccess())
            {
                SetControlPropertyThreadSafe(control, propertyName, value);
            }
            else
            {
                // Dispatcher.Invoke blocks until the call completes. It re-enters this method on
                // the dispatcher thread, where CheckAccess succeeds and the property is set
                // directly.
                control.Dispatcher.Invoke(DispatcherPriority.Normal, new PassDispatcherDataDelegate(SetControlProperty), control, new object[] {propertyName, value});
            }
        }

        /// <summary>
        /// Its signature matches the DispatcherObject overload of SetControlProperty, so that
        /// overload can be queued on the dispatcher.
        /// </summary>
        private  delegate void PassDispatcherDataDelegate(DispatcherObject control, string propertyName, object passValue);
    }
}
