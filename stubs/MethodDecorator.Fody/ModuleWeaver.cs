// Stand-in for MethodDecorator.Fody's weaver: for each method carrying an attribute that implements
// MethodDecorator.Fody.Interfaces.IMethodDecorator (and no MethodDecorator.NotLoggingAttribute), it builds the
// attribute at the method's start and calls Init(instance, method, args) and OnEntry, OnExit on return and
// OnException on throw (then rethrows).
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

public class ModuleWeaver : BaseModuleWeaver
{
    const string DecoratorInterface = "MethodDecorator.Fody.Interfaces.IMethodDecorator";

    public override IEnumerable<string> GetAssembliesForScanning()
    {
        return new[] { "netstandard", "mscorlib", "System.Runtime", "System.Private.CoreLib" };
    }

    public override void Execute()
    {
        var exceptionType = ModuleDefinition.ImportReference(FindTypeDefinition("System.Exception"));
        var getMethod = ModuleDefinition.ImportReference(FindTypeDefinition("System.Reflection.MethodBase").Methods
            .First(m => m.Name == "GetMethodFromHandle" && m.Parameters.Count == 2));
        foreach (var method in ModuleDefinition.GetTypes().SelectMany(t => t.Methods).ToList())
        {
            if (!method.HasBody || method.IsConstructor || method.CustomAttributes.Any(a => a.AttributeType.FullName == "MethodDecorator.NotLoggingAttribute"))
                continue;
            // Only attributes on the method itself are woven here, while MethodDecorator.Fody also
            // applies decorators declared at module or assembly level.
            foreach (var attribute in method.CustomAttributes.Where(a => FindDecorator(a.AttributeType.Resolve()) != null).ToList())
                Decorate(method, attribute, exceptionType, getMethod);
        }
    }

    static TypeDefinition FindDecorator(TypeDefinition type)
    {
        for (; type != null; type = type.BaseType?.Resolve())
        {
            var found = type.Interfaces.FirstOrDefault(i => i.InterfaceType.FullName == DecoratorInterface);
            if (found != null) return found.InterfaceType.Resolve();
        }
        return null;
    }

    void Decorate(MethodDefinition method, CustomAttribute attribute, TypeReference exceptionType, MethodReference getMethod)
    {
        var attrType = attribute.AttributeType.Resolve();
        var decorator = FindDecorator(attrType);
        MethodReference Call(string name) => ModuleDefinition.ImportReference(decorator.Methods.First(m => m.Name == name));
        var body = method.Body;
        body.SimplifyMacros();
        var il = body.GetILProcessor();
        var decVar = new VariableDefinition(ModuleDefinition.ImportReference(attribute.AttributeType));
        var exVar = new VariableDefinition(exceptionType);
        body.Variables.Add(decVar);
        body.Variables.Add(exVar);
        var isVoid = method.ReturnType.FullName == "System.Void";
        VariableDefinition retVar = null;
        if (!isVoid) body.Variables.Add(retVar = new VariableDefinition(method.ReturnType));

        // Tail: OnExit, then return
        var exitStart = il.Create(OpCodes.Ldloc, decVar);
        var tail = new List<Instruction> { exitStart, il.Create(OpCodes.Callvirt, Call("OnExit")) };
        if (!isVoid) tail.Add(il.Create(OpCodes.Ldloc, retVar));
        tail.Add(il.Create(OpCodes.Ret));

        // Each ret of the original body stores the result and leaves to the tail
        var tryStart = body.Instructions.First();
        foreach (var ret in body.Instructions.Where(i => i.OpCode == OpCodes.Ret).ToList())
        {
            if (isVoid)
            {
                ret.OpCode = OpCodes.Leave;
                ret.Operand = exitStart;
            }
            else
            {
                ret.OpCode = OpCodes.Stloc;
                ret.Operand = retVar;
                il.InsertAfter(ret, il.Create(OpCodes.Leave, exitStart));
            }
        }

        // catch (Exception ex) { dec.OnException(ex); throw; }
        var handlerStart = il.Create(OpCodes.Stloc, exVar);
        // A handler running to the end of the body now ends where the new catch starts
        foreach (var h in body.ExceptionHandlers.Where(h => h.HandlerEnd == null)) h.HandlerEnd = handlerStart;
        il.Append(handlerStart);
        il.Append(il.Create(OpCodes.Ldloc, decVar));
        il.Append(il.Create(OpCodes.Ldloc, exVar));
        il.Append(il.Create(OpCodes.Callvirt, Call("OnException")));
        il.Append(il.Create(OpCodes.Rethrow));
        foreach (var i in tail) il.Append(i);
        body.ExceptionHandlers.Add(new ExceptionHandler(ExceptionHandlerType.Catch)
        {
            CatchType = exceptionType,
            TryStart = tryStart,
            TryEnd = handlerStart,
            HandlerStart = handlerStart,
            HandlerEnd = exitStart
        });

        // Head: new Attribute(...) { Property = ... }; Init(this, method, args); OnEntry();
        var head = new List<Instruction>();
        foreach (var arg in attribute.ConstructorArguments) head.Add(LoadConst(il, arg.Value));
        head.Add(il.Create(OpCodes.Newobj, ModuleDefinition.ImportReference(attribute.Constructor)));
        head.Add(il.Create(OpCodes.Stloc, decVar));
        foreach (var prop in attribute.Properties)
        {
            head.Add(il.Create(OpCodes.Ldloc, decVar));
            head.Add(LoadConst(il, prop.Argument.Value));
            var setter = Hierarchy(attrType).SelectMany(t => t.Properties).First(p => p.Name == prop.Name).SetMethod;
            head.Add(il.Create(OpCodes.Callvirt, ModuleDefinition.ImportReference(setter)));
        }
        foreach (var field in attribute.Fields)
        {
            head.Add(il.Create(OpCodes.Ldloc, decVar));
            head.Add(LoadConst(il, field.Argument.Value));
            head.Add(il.Create(OpCodes.Stfld, ModuleDefinition.ImportReference(Hierarchy(attrType).SelectMany(t => t.Fields).First(f => f.Name == field.Name))));
        }
        head.Add(il.Create(OpCodes.Ldloc, decVar));
        if (method.IsStatic)
            head.Add(il.Create(OpCodes.Ldnull));
        else
        {
            head.Add(il.Create(OpCodes.Ldarg_0));
            if (method.DeclaringType.IsValueType)
            {
                head.Add(il.Create(OpCodes.Ldobj, method.DeclaringType));
                head.Add(il.Create(OpCodes.Box, method.DeclaringType));
            }
        }
        TypeReference declaring = method.DeclaringType;
        if (method.DeclaringType.HasGenericParameters)
            declaring = method.DeclaringType.MakeGenericInstanceType(method.DeclaringType.GenericParameters.ToArray());
        head.Add(il.Create(OpCodes.Ldtoken, method));
        head.Add(il.Create(OpCodes.Ldtoken, declaring));
        head.Add(il.Create(OpCodes.Call, getMethod));
        head.Add(il.Create(OpCodes.Ldc_I4, method.Parameters.Count));
        head.Add(il.Create(OpCodes.Newarr, TypeSystem.ObjectReference));
        foreach (var p in method.Parameters)
        {
            head.Add(il.Create(OpCodes.Dup));
            head.Add(il.Create(OpCodes.Ldc_I4, p.Index));
            head.Add(il.Create(OpCodes.Ldarg, p));
            var type = p.ParameterType;
            if (type is ByReferenceType byRef)
            {
                type = byRef.ElementType;
                head.Add(il.Create(OpCodes.Ldobj, type));
            }
            if (type.IsValueType || type.IsGenericParameter) head.Add(il.Create(OpCodes.Box, type));
            head.Add(il.Create(OpCodes.Stelem_Ref));
        }
        head.Add(il.Create(OpCodes.Callvirt, Call("Init")));
        head.Add(il.Create(OpCodes.Ldloc, decVar));
        head.Add(il.Create(OpCodes.Callvirt, Call("OnEntry")));
        foreach (var i in head) il.InsertBefore(tryStart, i);

        body.InitLocals = true;
        body.OptimizeMacros();
    }

    static IEnumerable<TypeDefinition> Hierarchy(TypeDefinition type)
    {
        for (; type != null; type = type.BaseType?.Resolve()) yield return type;
    }

    static Instruction LoadConst(ILProcessor il, object value)
    {
        switch (value)
        {
            case null: return il.Create(OpCodes.Ldnull);
            case string s: return il.Create(OpCodes.Ldstr, s);
            case bool b: return il.Create(OpCodes.Ldc_I4, b ? 1 : 0);
            case long l: return il.Create(OpCodes.Ldc_I8, l);
            case ulong ul: return il.Create(OpCodes.Ldc_I8, (long)ul);
            case float f: return il.Create(OpCodes.Ldc_R4, f);
            case double d: return il.Create(OpCodes.Ldc_R8, d);
            default: return il.Create(OpCodes.Ldc_I4, System.Convert.ToInt32(value));
        }
    }
}
