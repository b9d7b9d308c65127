/*
 * Declares small interfaces for validation, report creation, a decimal amount and an integer
 * index.
 */
namespace App
{
    public interface IValidatable
    {
        bool Validate();
    }

    public interface IReportSource
    {
        TextPair CreateReport();
    }

    public interface IAmountHolder
    {
        decimal Amount { get; }
    }

    public interface IIndexed
    {
        int Index { get; }
    }
}
