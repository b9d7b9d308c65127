/*
 * Declares a registry that collects long ids and visits action buttons, plus an internal refresh
 * interface.
 */
using System.Collections.ObjectModel;

namespace App
{
    public interface IIdRegistry
    {
        Collection<long> GetIds();
        void AddId(long id);
        void Visit(ActionButton button);
        void Clear();
    }

    internal interface IRefreshable
    {
        void Refresh();
    }
}
