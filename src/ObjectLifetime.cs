/*
 * Three lifetimes numbered from 1, so a zeroed value matches none.
 */
namespace Dalrelix.NuIoc
{
    public enum ObjectLifetime
    {
        Persistent = 1,
        Transient = 2,
        Scoped = 3,
    }
}
