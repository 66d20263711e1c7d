/*
 * The assembly attribute names TestModule, and the first test shows that RegisterAssembly runs its
 * Register. It then builds a container and checks shared singletons, ordered enumerables and
 * registrations made late. The second test uses TestRegistry to reach the protected TypeRegistry
 * and checks which registrations are refused and how instance registrations replace earlier ones.
 */
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.DependencyInjection.Tests;
using Garlario.MAP.Services.DependencyInjection.DryIoC;

[assembly: DependencyInjectionModule(typeof(TestModule))]

namespace Garlario.MAP.DependencyInjection.Tests;

public interface IClock { }
public interface ITicker { }
public interface IPart { }
public class PartA : IPart { }
public class PartB : IPart { }
internal class Clock : IClock, ITicker { }
public class Machine
{
    public Machine(IEnumerable<IPart> parts, IClock clock) { Parts = parts.ToList(); Clock = clock; }
    /// <summary>
    /// A second constructor, so the expression in TestModule picks which one is used. The internal
    /// one would leave Parts empty, while the test expects two parts.
    /// </summary>
    internal Machine(IClock clock) : this(Array.Empty<IPart>(), clock) { }
    public List<IPart> Parts { get; }
    public IClock Clock { get; }
}
public class Leaky : IPart, IDisposable { public void Dispose() { } }

public class TestModule : IModule
{
    public void Register(ITypeRegistry registry)
    {
        // One singleton registration that serves both IClock and ITicker, so resolving either
        // yields the same Clock.
        registry.RegisterSingleton<Clock>(null, typeof(IClock), typeof(ITicker));
        // PartA is registered before PartB, and the enumerable injected into Machine keeps that
        // order.
        registry.Register<IPart, PartA>();
        registry.Register<IPart, PartB>();
        registry.RegisterSingleton<Machine, Machine>(() => new Machine(Argument.Of<IEnumerable<IPart>>(), Argument.Of<IClock>()));
    }
}

public class TestRegistry : DryIocRegistry
{
    public TestRegistry(DryIoc.IContainer container) : base(container) { }
    /// <summary>
    /// Exposes the protected TypeRegistry so tests can call the typed registration methods
    /// directly.
    /// </summary>
    public ITypeRegistry Types => TypeRegistry;
}

public class ModuleTests
{
    [Fact]
    public void RegisterAssembly_RunsModule_ContainerResolvesSharedSingletonAndEnumerable()
    {
        var registry = new DryIocRegistry();
        registry.RegisterAssembly(typeof(TestModule).Assembly);
        using var container = registry.CreateContainer();

        Assert.Same(container.Resolve<IClock>(), container.Resolve<ITicker>());
        var machine = container.Resolve<Machine>();
        Assert.Same(machine, container.Resolve<Machine>());
        // The order matches registration order: PartA first, then PartB.
        Assert.Equal(new[] { typeof(PartA), typeof(PartB) }, machine.Parts.Select(p => p.GetType()));
        Assert.Same(container.Resolve<IClock>(), machine.Clock);
        Assert.Equal(2, container.ResolveAll<IPart>().Count());

        // Registrations made after CreateContainer reach the container created earlier.
        Assert.False(container.IsRegistered(typeof(string)));
        registry.RegisterInstance("late");
        Assert.Equal("late", container.Resolve<string>());
    }

    [Fact]
    public void TypeRegistryRules_RefuseDisposableTransientsAndMixedLifetimes_InstancesReplace()
    {
        var registry = new TestRegistry(new DryIoc.Container());
        // Leaky is disposable, and registering it as transient is refused.
        Assert.Throws<InvalidOperationException>(() => registry.Types.Register<IPart, Leaky>());

        registry.Types.RegisterSingleton<IClock, Clock>();
        // IClock already has a singleton, so a transient registration for it is refused as a mixed
        // lifetime.
        Assert.Throws<InvalidOperationException>(() => registry.Types.Register<IClock, Clock>());
        registry.Types.Register<IPart, PartA>();
        // The reverse also fails: IPart already has a transient, so a singleton for it is refused.
        Assert.Throws<InvalidOperationException>(() => registry.Types.RegisterSingleton<IPart, PartB>());
        // This factory body is a cast around new rather than a bare constructor call like the one
        // in TestModule, and the registry rejects it with ArgumentException.
        Assert.Throws<ArgumentException>(() => registry.Types.Register<IPart, PartB>(() => (PartB)new PartB()));

        registry.RegisterInstance<IPart>(new PartB());
        var replacement = new PartB();
        registry.RegisterInstance<IPart>(replacement);
        // Single only passes because the instance registrations replaced every earlier IPart
        // registration, including the transient PartA and the first instance.
        Assert.Same(replacement, registry.CreateContainer().ResolveAll<IPart>().Single());
    }
}
