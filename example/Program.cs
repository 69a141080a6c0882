/*
 * Registers two greeters (one of them under the key "sea") and a factory-built clock in a
 * NuContainer. It then resolves Reception, whose constructor receives the unkeyed greeter and the
 * clock. Finally it resolves the keyed greeter through a child scope. The nested using blocks
 * dispose the scope before the container.
 */
using System;
using Dalrelix.NuIoc;

public interface IGreeter { string Greet(string name); }
public class Hello : IGreeter { public string Greet(string name) { return "Hello, " + name; } }
public class Ahoy : IGreeter { public string Greet(string name) { return "Ahoy, " + name; } }
public interface IClock { DateTime Now { get; } }
public class UtcClock : IClock { public DateTime Now { get { return DateTime.UtcNow; } } }

public class Reception
{
    public Reception(IGreeter greeter, IClock clock) { Greeter = greeter; Clock = clock; }
    public IGreeter Greeter { get; private set; }
    public IClock Clock { get; private set; }
}

public static class Program
{
    public static void Main()
    {
        using (var container = new NuContainer())
        {
            container.Register<IGreeter, Hello>();
            container.Register<IGreeter, Ahoy>("sea");
            container.Register<IClock>(() => new UtcClock());

            // Reception was never registered, so this call depends on the container building a
            // concrete type and filling its constructor from the registrations above.
            var reception = container.Resolve<Reception>();
            Console.WriteLine("IGreeter -> {0}: {1}", reception.Greeter.GetType().Name, reception.Greeter.Greet("world"));
            Console.WriteLine("IClock -> {0} (factory): {1:u}", reception.Clock.GetType().Name, reception.Clock.Now);

            using (var scope = container.BeginScope())
            {
                // The key reaches a registration made on the container itself, not on the scope.
                var sailor = scope.Resolve<IGreeter>("sea");
                Console.WriteLine("IGreeter \"sea\" in a scope -> {0}: {1}", sailor.GetType().Name, sailor.Greet("sailor"));
            }
        }
    }
}
