using System.Threading;
using System.Threading.Tasks;

internal interface ICachedValue<T>
{
    bool HasValue { get; }

    Task<T> GetValueAsync();

    void SetValue(T value = default);

    void SetDefault(T value = default);

    bool TryCancel(Task task, CancellationToken cancellationToken);

    void Cancel(CancellationToken cancellationToken);
}
