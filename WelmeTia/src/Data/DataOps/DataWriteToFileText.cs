using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace WelmeTia.Data.DataOps;

/// <summary>
/// Appends text items to their files on a background task, in the order they were written, so the
/// caller never waits on the disk. Each item's folder is created when missing.
/// </summary>
public class DataWriteToFileText
{
    private readonly BlockingCollection<WriteItemTextToFile> _queue = new();
    private readonly CancellationTokenSource _forceStop = new();
    private readonly Task _writingTask;

    public DataWriteToFileText()
    {
        _writingTask = Task.Run(WriteQueuedItems);
    }

    public void Write(WriteItemTextToFile item)
    {
        if (!_queue.IsAddingCompleted)
        {
            _queue.Add(item);
        }
    }

    /// <summary>
    /// Takes no more items and waits up to the timeout for the queued ones to be written; true when
    /// all were.
    /// </summary>
    public bool Stop(int timeoutInMilliseconds = 3000)
    {
        _queue.CompleteAdding();
        return _writingTask.Wait(timeoutInMilliseconds);
    }

    /// <summary>Abandons the items not yet written.</summary>
    public void ForceStop()
    {
        _queue.CompleteAdding();
        _forceStop.Cancel();
    }

    private void WriteQueuedItems()
    {
        try
        {
            foreach (var item in _queue.GetConsumingEnumerable(_forceStop.Token))
            {
                try
                {
                    string? folder = Path.GetDirectoryName(item.URI);
                    if (!string.IsNullOrEmpty(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }
                    File.AppendAllText(item.URI, item.Body + item.Separator, item.Encoding);
                }
                catch (Exception)
                {
                    // A file that can't be written loses this item only; the next ones still go.
                }
            }
        }
        catch (OperationCanceledException)
        {
        }
    }
}
