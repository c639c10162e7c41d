/*
 * Visitor with one overload for single entries and one for collections.
 */
namespace PimsReporting
{
    public interface ITocVisitor
    {
        void Visit(ITocItem tocItem);
        void Visit(ITocVisitableComposite tocItems);
    }
}
