using System;
using System.Collections.Generic;
using System.ServiceModel;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Locks;
using DataStorageClient.Exceptions;
using Autodesk.Revit.CloudWorksharing.Shared;

namespace Autodesk.Revit.CloudWorksharing.ModelData.Retries
{
    public class Retry
    {
        public delegate void delVoidSTTTUiiiio<S, T, U>(S s, T t, T t2, T t3, out U v);
        public delegate void delVoidSTUiio<S, T, V>(S s, T t, out V v);

        public delegate void delVoidSTUViiio<S, T, U, V>(S s, T t, U u, out V v);

        public delegate bool delBoolSTio<S, T>(S s, out T t);

        public delegate bool delBoolSTUiio<S, T, U>(S s, T t, out U u);

        public delegate bool delBoolSTUioo<S, T, U>(S s, out T t, out U u);

        public delegate bool delBoolSTTUUiiioo<S, T, U>(S s, T t1, T t2, out U u1, out U u2);

        public delegate bool delBoolSTUViiio<S, T, U, V>(S s, T t, U u, out V v);
        public delegate bool delBoolSTUViooo<S, T, U, V>(S s, out T t, out U u, out V v);

        public delegate bool delBoolSTUUViiooo<S, T, U, V>(S s, T t, out U u1, out U u2, out V v);

        public delegate bool delBoolSTUVVWiiiiio<S, T, U, V, W>(S s, T t, U u, V v1, V v2, out W w);
        public delegate bool delBoolSTUVVWXiiiiiio<S, T, U, V, W, X>(S s, T t, U u, V v1, V v2, W w, out X x);

        public delegate ModelIdentity delModelIdentitySTTUVWXiiiiiio<S, T, U, V, W, X>(S s, T t1, T t2, U u, V v, W w, out X x);
        public delegate ModelDataResourceMap delSpecialMapSTTUVWXiiiooii<R, S, T, U, V, W, X>(S s, T t1, T t2, out U u, out V v, W w, X x);

        public delegate LockStatus delLockStatusSTUV<S, T, U,V>(S s, T t, U u, out V v);
        public delegate LockStatus delLockStatusRSTUV<R, S, T, U, V>(R r, S s, T t, U u, out V v);

        private IModelAccessRetryAlgorithm m_retryAlgo;
        bool m_interceptException = false;
        public Retry(IModelAccessRetryAlgorithm retryAlgo, bool interceptException=false)
        {
            m_retryAlgo = retryAlgo;
            m_interceptException = interceptException;
        }
        public IModelAccessRetryAlgorithm RetryAlgorithm { get { return m_retryAlgo; } set { m_retryAlgo = value; } }

        /// <summary>
        /// there are three kinds of parameters on the method call with retry:
        /// input parameters, whose the corresponding funtion paraemeters start with X;
        /// input and output parameters, whose the corresponding funtion paraemeters start with IO;
        /// ouput parameters, whose the corresponding funtion paraemeters start with O.
        /// X, IO and O indicates the number of input parameters, input and output parameters and output parameters for the fucntion.
        /// The following methods are used where there is no return result of the module.
        /// </summary>
        #region  ModuleWithOutReturn
        // three different input parameters, one ouput parameter
        public void RetVoidThreeDiffParamIIO<S, T, U>(delVoidSTUiio<S, T, U> del, S s, T t, out U u)
        {
            // Out values come back through the argument array, so each out parameter is read at
            // its argument position plus one. For example s, t, u gives u at index 3.
            List<Object> returnResult = new List<object>();
            u = default(U);
            returnResult = WorkerMethodForRetrying(del, s, t, u);
            u = (U)returnResult[3]; // when out parameters is the fist one in the list, index=2
        }

        // 5 different input parameters, one ouput parameter
        public void RetVoidFiveDiffParamIIIIO<S, T, U>(delVoidSTTTUiiiio<S, T, U> del, S s, T t, T t2, T t3, out U u)
        {
            List<Object> returnResult = new List<object>();
            u = default(U);
            returnResult = WorkerMethodForRetrying(del, s, t, t2, t3, u);
            u = (U)returnResult[5];
        }
        #endregion

        /// <summary>
        /// The following methods are used where there is return result of the module.
        /// </summary>
        
        #region  Methods with single return value
        // two different input parameters, one input and output parameter; one output parameter with bool as return parameter.
        public bool RetBoolTwoDiffParamIO<S, T>(delBoolSTio<S, T> del, S s, out T t)
        {
            List<Object> returnResult = new List<object>();
            t = default(T);
            returnResult = WorkerMethodForRetrying(del, s, t);
            // The call is made with s, t, so index 1 is s and index 2 is the value written back
            // for t.
            t = (T)returnResult[2]; // when out parameters is the fist one in the list, index=2
            // Convert.ToBoolean turns a null return into false. That case arises when an
            // intercepted exception is swallowed.
            return Convert.ToBoolean((returnResult[0]));
        }

        // three different input parameters, one input and output parameter; one output parameter with bool as return parameter.
        public bool RetBoolThreeDiffParamIIO<S, T, U>(delBoolSTUiio<S, T, U> del, S s, T t, out U u)
        {
            List<Object> returnResult = new List<object>();
            u = default(U);
            returnResult = WorkerMethodForRetrying(del, s, t, u);
            u = (U)returnResult[3]; // when out parameters is the fist one in the list, index=2
            return Convert.ToBoolean((returnResult[0]));
        }

        // three different input parameters, two output parameters with bool as return parameter.
        public bool RetBoolThreeDiffParamIOO<S, T, U>(delBoolSTUioo<S, T, U> del, S s, out T t, out U u)
        {
            List<Object> returnResult = new List<object>();
            t = default(T);
            u = default(U);
            returnResult = WorkerMethodForRetrying(del, s, t, u);
            // The call is made with s, t, u, so t is read at index 2 and u at index 3.
            t = (T)returnResult[2];
            u = (U)returnResult[3];// when out parameters is the fist one in the list, index=2
            return Convert.ToBoolean((returnResult[0]));
        }

        //three different input parameters, two output parameters with bool as return parameter.
        public bool RetBoolThreeDiffParamIIIOO<S, T, U>(delBoolSTTUUiiioo<S, T, U> del, S s, T t1, T t2, out U u1, out U u2)
        {
            List<Object> returnResult = new List<object>();
            u1 = default(U);
            u2 = default(U);
            returnResult = WorkerMethodForRetrying(del, s, t1, t2, u1, u2);
            // The call is made with s, t1, t2, u1, u2, so the outs sit at indices 4 and 5.
            u1 = (U)returnResult[4]; // when out parameters is the fist one in the list, index=2
            u2 = (U)returnResult[5]; // when out parameters is the fist one in the list, index=2

            return Convert.ToBoolean((returnResult[0]));
        }

        // four different input parameters, one ouput parameter
        public bool RetBoolFourDiffParamIIIO<S, T, U, V>(delBoolSTUViiio<S, T, U, V> del, S s, T t, U u, out V v)
        {
            List<Object> returnResult = new List<object>();
            v = default(V);
            returnResult = WorkerMethodForRetrying(del, s, t, u, v);
            v = (V)returnResult[4]; // when out parameters is the fist one in the list, index=2
            return Convert.ToBoolean((returnResult[0]));
        }

        // four different input parameters, one ouput parameter
        public void RetVoidFourDiffParamIIIO<S, T, U, V>(delVoidSTUViiio<S, T, U, V> del, S s, T t, U u, out V v)
        {
            List<Object> returnResult = new List<object>();
            v = default(V);
            returnResult = WorkerMethodForRetrying(del, s, t, u, v);
            v = (V)returnResult[4];
        }

        //four different input parameters, three output parameters with bool as return parameter.
        public bool RetBoolFourDiffParamIOOO<S, T, U, V>(delBoolSTUViooo<S, T, U, V> del, S s, out T t, out U u, out V v)
        {
            List<Object> returnResult = new List<object>();
            t = default(T);
            u = default(U);
            v = default(V);
            returnResult = WorkerMethodForRetrying(del, s, t, u, v);
            // The call is made with s, t, u, v, so the three outs are read from indices 2, 3 and
            // 4.
            t = (T)returnResult[2];
            u = (U)returnResult[3];// when out parameters is the fist one in the list, index=2
            v = (V)returnResult[4];// when out parameters is the fist one in the list, index=2
            return Convert.ToBoolean((returnResult[0]));
        }

        // six different input parameters, one ouput parameter
        public bool RetBoolSixDiffParamIIIIIO<S, T, U, V, W>(delBoolSTUVVWiiiiio<S, T, U, V,W> del, S s, T t, U u, V v1, V v2, out W w)
        {
            List<Object> returnResult = new List<object>();
            w = default(W);
            returnResult = WorkerMethodForRetrying(del, s, t, u, v1, v2, w);
            // There are seven arguments, s through w, so w is at index 6.
            w = (W)returnResult[6];
            return Convert.ToBoolean((returnResult[0]));
        }

        //six different input parameters, one output parameters with bool as return parameter.
        public bool RetBoolSixDiffParamIIIIIIO<S, T, U, V, W, X>(delBoolSTUVVWXiiiiiio<S, T, U, V, W, X> del, S s, T t, U u, V v1, V v2, W w, out X x)
        {
            List<Object> returnResult = new List<object>();
            x = default(X);
            // There are eight arguments, so x is at index 7.
            returnResult = WorkerMethodForRetrying(del, s, t, u, v1, v2, w, x);
            x = (X)returnResult[7]; // when out parameters is the fist one in the list, index=2
            return Convert.ToBoolean((returnResult[0]));
        }

        // six different noninput parameters, one output parameters with ModelIdentity as return parameter.
        public ModelIdentity RetModelIdentitySevenDiffParamIIIIIIO<S, T, U, V, W, X>(delModelIdentitySTTUVWXiiiiiio<S, T, U, V, W, X> del, S s, T t1, T t2, U u, V v, W w, out X x)
        {
            List<Object> returnResult = new List<object>();
            x = default(X);
            returnResult = WorkerMethodForRetrying(del, s, t1, t2, u, v, w, x);
            x = (X)returnResult[7]; // when out parameters is the fist one in the list, index=2
            // The cast with "as" gives null when the call produced no ModelIdentity, for example
            // after a swallowed exception.
            return returnResult[0] as ModelIdentity;
        }

        //five different input parameters, three output parameters with bool as return parameter.
        public bool RetBoolFiveDiffParamIIOOO<S, T, U, V>(delBoolSTUUViiooo<S, T, U, V> del, S s, T t, out U u1, out U u2, out V v)
        {
            List<Object> returnResult = new List<object>();
            u1 = default(U);
            u2 = default(U);
            v = default(V);
            // The call is made with s, t, u1, u2, v, so the outs sit at indices 3, 4 and 5.
            returnResult = WorkerMethodForRetrying(del, s, t, u1, u2, v);
            u1 = (U)returnResult[3]; // when out parameters is the fist one in the list, index=2
            u2 = (U)returnResult[4];// when out parameters is the fist one in the list, index=2
            v = (V)returnResult[5]; // when out parameters is the fist one in the list, index=2

            return Convert.ToBoolean((returnResult[0]));
        }

        // four different input parameters, one ouput parameter with followings as return parameter.
        public LockStatus RetLockStatusFourDiffParamIIIO<S, T, U, V>(delLockStatusSTUV<S, T, U, V> del, S s, T t, U u, out V v)
        {
            List<Object> returnResult = new List<object>();
            v = default(V);
            returnResult = WorkerMethodForRetrying(del, s, t, u, v);
            v = (V)returnResult[4];
            // This is an unboxing cast. It throws if the result is null, which happens when an
            // intercepted exception left no result.
            return (LockStatus)returnResult[0];
        }

        // five different input parameters, one ouput parameter with followings as return parameter.
        public LockStatus RetLockStatusFiveDiffParamIIIIO<R, S, T, U, V>(delLockStatusRSTUV<R, S, T, U, V> del, R r, S s, T t, U u, out V v)
        {
            List<Object> returnResult = new List<object>();
            v = default(V);
            returnResult = WorkerMethodForRetrying(del, r, s, t, u, v);
            v = (V)returnResult[5];
            return (LockStatus)returnResult[0];
        }

        // six different noninput parameters, two output parameters with ModelDataResourceMap as return parameter.
        public ModelDataResourceMap RetSpecialmapSixDiffParamIIIOOII<R, S, T, U, V, W, X>(delSpecialMapSTTUVWXiiiooii<R, S, T, U, V, W, X> del, S s, T t1, T t2, out U u, out V v, W w, X x)
        {
            u = default(U);
            v = default(V);
            // The out parameters are passed as their default values. Only the updated slots in the
            // list carry the real results.
            List<Object> returnResult = WorkerMethodForRetrying(del, s, t1, t2, u, v, w, x);
            u = (U)returnResult[4]; // when out parameters is the fist one in the list, index=2
            v = (V)returnResult[5]; // when out parameters is the fist one in the list, index=2
            return (ModelDataResourceMap)returnResult[0];
        }
        #endregion
        /// <summary>
        /// The following methods are used where there is return result of the module.
        /// </summary>

        #region Methods with multiple return values
        /// <summary>
        /// Warring!!! If the functions has multiple return values, then the retry method call mehtod should be changed all to use generic delegates,
        /// I.e. no specialize class of delegates are allowed.
        /// </summary>
        public void ActWith1Params<S>(Action<S> del, S s)
        {
            WorkerMethodForRetrying(del, s);
        }
        public void ActWith2Params<S, T>(Action<S, T> del, S s, T t)
        {
            WorkerMethodForRetrying(del, s, t);
        }
        public void ActWith3Params<S, T, U>(Action<S, T, U> del, S s, T t, U u)
        {
            WorkerMethodForRetrying(del, s, t, u);
        }
        public void ActWith4Params<S, T, U, V>(Action<S, T, U, V> del, S s, T t, U u, V v)
        {
            WorkerMethodForRetrying(del, s, t, u, v);
        }
        public void ActWith6Params<S, T, U, V, W, X>(Action<S, T, U, V, W, X> del, S s, T t, U u, V v, W w, X x)
        {
            WorkerMethodForRetrying(del, s, t, u, v, w, x);
        }

        public R FuncWith0Params<R>(Func<R> del)
        {
            // The zero-argument call has no trailing slots, so the list holds only the return
            // value.
            return (R)WorkerMethodForRetrying(del)[0];
        }
        public R FuncWith1Params<R, S>(Func<S, R> del, S s)
        {
            return (R)WorkerMethodForRetrying(del, s)[0];
        }

        public R FuncWith2Params<R, S, T>(Func<S, T, R> del, S s, T t)
        {
            return (R)WorkerMethodForRetrying(del, s, t)[0];
        }

        public R FuncWith3Params<R, S, T, U>(Func<S, T, U, R> del, S s, T t, U u)
        {
            return (R)WorkerMethodForRetrying(del, s, t, u)[0];
        }
        public R FuncWith4Params<R, S, T, U, V>(Func<S, T, U, V, R> del, S s, T t, U u, V v)
        {
            return (R)WorkerMethodForRetrying(del, s, t, u, v)[0];
        }

        public R FuncWith5Params<R, S, T, U, V, W>(Func<S, T, U, V, W, R> del, S s, T t, U u, V v, W w)
        {
            return (R)WorkerMethodForRetrying(del, s, t, u, v, w)[0];
        }

        public R FuncWith6Params<R, S, T, U, V, W, X>(Func<S, T, U, V, W, X, R> del, S s, T t, U u, V v, W w, X x)
        {
            return (R)WorkerMethodForRetrying(del, s, t, u, v, w, x)[0];
        }
        #endregion

        /// <summary>
        /// Every retry helper funnels through here. The returned list holds the delegate's return
        /// value at index 0, followed by the argument array as the retry algorithm left it, so
        /// argument k of the call lands at index k+1.
        /// </summary>
        internal List<Object> WorkerMethodForRetrying(MulticastDelegate del, params Object[] list)
        {
            // A missing algorithm is replaced lazily with the general algorithm using the argument
            // 5u, and the replacement persists for later calls.
            if (null == m_retryAlgo)
            {
                m_retryAlgo = new GeneralRetryAlgo(5u);
            }
            object methodCallResult = null;
            try
            {
                // The argument array is passed by ref so the algorithm can put back the array
                // holding the delegate's out values. Reading the outs depends on this.
                methodCallResult = m_retryAlgo.retryMethod(del, ref list);
            }
            catch (Exception e)
            {
                if (m_interceptException)
                {
                    // In intercept mode an exception that one of these factories accepts is
                    // swallowed. The method then returns a null result along with the unchanged
                    // arguments. An exception that neither factory accepts is replaced by a
                    // generic ServiceException.
                    if (false == CentralModelException.CreateCentralModelException(e)
                        && false == ServiceException.CreateServiceOrServiceCommunicationException(e))
                    {
                        throw (new ServiceException("The current FaultException do not have corresponding managed exception. Please check if it is implemented."));
                    }
                }
                else
                    throw;
            }

            List<Object> retList = new List<object>();
            retList.Add(methodCallResult);
            // The algorithm can set the array to null, and then only the result slot is returned.
            // Callers that read out indices would fail on that list.
            if (null != list)
            {
                for (int i = 0; i < list.GetLength(0); i++)
                {
                    retList.Add(list.GetValue(i));
                }
            }
            return retList;
        }
    }
}
