/*
 * Visitor entry points for contents items, and composites that expose their items by index.
 */
namespace PimsReporting
{
    public interface ITocVisitable
    {
        void Accept(ITocVisitor visitor);
    }

    public interface ITocVisitableComposite : ITocVisitable
    {
        ITocItem GetTocItem(int index);
        int AllTOCItemCount { get; }
    }
}
