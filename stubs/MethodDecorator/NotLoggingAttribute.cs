// Stand-in for MethodDecorator.Fody's reference part: marks a method that the weaver leaves undecorated.
namespace MethodDecorator
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
    public class NotLoggingAttribute : Attribute
    {
    }
}
