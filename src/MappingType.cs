/*
 * Names three kinds of type mapping, numbered implicitly from zero.
 */
namespace Dalrelix.NuIoc
{
    public enum MappingType
    {
        Concrete,
        AbstractToConcrete,
        ConcreteToInitializer,
    }
}
