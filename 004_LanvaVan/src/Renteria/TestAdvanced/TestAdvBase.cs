using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.TestAdvanced
{
    /// <summary>
    /// Base class for testing of several PGSTAT and HEI components.
    /// </summary>
    public class TestAdvBase : EObjectBase
    {
        /// <summary>
        /// 
        /// </summary>
        protected FunctionCallLayer _fcl;
        /// <summary>
        /// 
        /// </summary>
        public TestAdvBase(RenteriaConnection connection)
            : this(connection.Ast.Communication.FunctionCallLayer)
        { }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="fcl"></param>
        public TestAdvBase(FunctionCallLayer fcl)
        {
            _fcl = fcl;
            // Each test holds its own reference to the function call layer, given back once in
            // OnFinalRelease.
            _fcl.AddRef();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="disposing"></param>
        protected override void OnFinalRelease(bool disposing)
        {
            if (!m_Disposed)
            {
                if (disposing)
                {
                    if (_fcl != null)
                    {
                        _fcl.Release();
                    }
                    _fcl = null;
                }
            }
            // Set whether or not disposing, so derived classes must check m_Disposed before
            // calling this base method.
            m_Disposed = true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="valueIndex"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        protected EmbRetVal SetValue(int handle, int valueIndex, EmbValue e)
        {
            return _fcl.SetValue(FGH.AdvTest.GroupId, FGH.AdvTest.FunctionId.SetValue, handle, valueIndex, e);
        }

       internal EmbValue GetValue(int valueIndex, int handle)
        {
            return _fcl.GetValue(FGH.AdvTest.GroupId, FGH.AdvTest.FunctionId.GetValue, handle, valueIndex);
        }

        /// <summary>
        /// Get methods overloading
        /// </summary>
        /// <param name="valueIndex"></param>
        /// <param name="handle"></param> 
        /// <param name="argument"></param>
        /// <returns></returns>
        protected EmbValue GetValue(int valueIndex, int handle, EmbValue argument)
        {
            EmbValue retVal;
            // This overload locks the function call layer around the call; the one without an
            // argument does not.
            lock (_fcl)
            {
                retVal = _fcl.GetValue(FGH.AdvTest.GroupId, FGH.AdvTest.FunctionId.GetValue, handle, valueIndex, argument);
            }
            return retVal;
        }
    }
}
