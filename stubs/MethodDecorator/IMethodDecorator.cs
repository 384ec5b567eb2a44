// Stand-in for MethodDecorator.Fody's reference part: the decorator interface that the weaver (stubs/MethodDecorator.Fody) calls into.
using System.Reflection;

namespace MethodDecorator.Fody.Interfaces
{
    /// <summary>
    /// Implemented by an attribute: a method carrying it gets Init and OnEntry at its start, OnExit on return
    /// and OnException on throw, woven in at build time.
    /// </summary>
    public interface IMethodDecorator
    {
        void Init(object instance, MethodBase method, object[] args);
        void OnEntry();
        void OnExit();
        void OnException(Exception exception);
    }
}
