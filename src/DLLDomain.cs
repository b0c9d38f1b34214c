/*
 * Loads a plugin type into its own AppDomain so the assembly can be released with that domain.
 * DLLDomain creates the domain, builds a ProxyObject inside it from ZalvaRel.dll in the plugin
 * folder, and keeps a remoting proxy to it. Method calls and event hookups pass through that
 * proxy, so arguments and results must cross the domain boundary by serialization or by reference.
 * Load must come first; after UnLoad, calls return null or false.
 */
using System;

using System.BOI;
using System.BOI.Common;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Remoting.Messaging;
using System.Reflection;

namespace System.BOI.Common
{
    [Serializable]
    public class DLLDomain
    {
        AppDomain ad;
        ProxyObject obj;

        public void Load(string path, string dllname, string classname)
        {
            // A domain from an earlier Load is unloaded first, so a reload releases it.
            UnLoad();
            ad = AppDomain.CreateDomain(dllname);            
            // Both ZalvaRel.dll and the plugin must sit in path, joined with a backslash; the
            // domain is named after dllname.
            obj = (ProxyObject)ad.CreateInstanceFromAndUnwrap(path+"\\ZalvaRel.dll", "System.BOI.Common.ProxyObject");
            obj.LoadAssembly(path + "\\" + dllname, classname);
        }

        /// <summary>
        /// Returns null when nothing is loaded, the same result as a missing method or one that
        /// returns null.
        /// </summary>
        public object InvokeFunc(string methodName, params object[] args)
        {
            if (obj == null) return null;
            return obj.Invoke(methodName, args);
        }

        public bool SetEvent(string EventName, Type tagClass, string tagMethod)
        {
            if (obj == null) return false;
            return obj.SetEvent(EventName, tagClass, tagMethod);
        }
        
        public void UnLoad()
        {
            if (ad != null)
            {
                // Unloading the domain releases the plugin assembly; the finalizer also calls
                // this.
                AppDomain.Unload(ad);
                ad = null;
                obj = null;
            }
        }

        ~DLLDomain()
        {
            UnLoad();
        }
    }

    [Serializable]
    public class ProxyObject:MarshalByRefObject
    {
        Assembly assembly;
        Type typeInstance;
        Object objInstance;
                
        /// <summary>
        /// The class needs a parameterless constructor; a type that is not found throws, so Load
        /// fails with that message.
        /// </summary>
        public void LoadAssembly(string dllpath, string fullClassName)
        {
            assembly = Assembly.LoadFrom(dllpath);
            typeInstance = assembly.GetType(fullClassName);
            if (typeInstance == null)
                throw new Exception(fullClassName + "类未找到");
            
            objInstance = Activator.CreateInstance(typeInstance);
            if (objInstance == null)
                throw new Exception(fullClassName + "类实例化失败");
        }

        public bool SetEvent(string EventName, Type tagClass, string tagMethod)
        {
            if (assembly == null) return false;
            // The handler must be a public static method of tagClass whose signature fits the
            // event's delegate type. The event may be public or not, and a missing event or
            // method throws.
            var evt = typeInstance.GetEvent(EventName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
            var tOrgDelegateType = evt.EventHandlerType;
            var dvOrgMethod = tagClass.GetMethod(tagMethod, BindingFlags.Public | BindingFlags.Static);
            var theTargetDelegate = Delegate.CreateDelegate(tOrgDelegateType, dvOrgMethod);
            var miOrgMethodAdd = evt.GetAddMethod(true);
            object[] addHandlerArgs = { theTargetDelegate };
            miOrgMethodAdd.Invoke(objInstance, addHandlerArgs);
            return true;
        }

        public object Invoke(string methodName, params object[] args)
        {
            if (assembly == null) return null;
            // GetMethod matches public methods by name alone, so an overloaded name throws
            // AmbiguousMatchException, and a missing one gives null.
            MethodInfo method = typeInstance.GetMethod(methodName);
            if (method == null) return null;
            return method.Invoke(objInstance, args);
        }

        /// <summary>
        /// A null lease keeps the proxy alive for as long as the domain exists, instead of letting
        /// remoting drop it after idle time.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
