// Stand-in for the WindowsForms BlazorWebView package's dispatcher (package not served): runs Blazor work on the control's UI thread.
namespace Microsoft.AspNetCore.Components.WebView.WindowsForms
{
    /// <summary>Runs work items on the thread that owns <see cref="_control"/>.</summary>
    internal sealed class WindowsFormsDispatcher : Dispatcher
    {
        private readonly Control _control;

        public WindowsFormsDispatcher(Control control)
        {
            _control = control ?? throw new ArgumentNullException(nameof(control));
        }

        public override bool CheckAccess() => !_control.InvokeRequired;

        public override Task InvokeAsync(Action workItem)
            => InvokeAsync(() => { workItem(); return Task.FromResult<object?>(null); });

        public override Task InvokeAsync(Func<Task> workItem)
            => InvokeAsync(async () => { await workItem(); return (object?)null; });

        public override Task<TResult> InvokeAsync<TResult>(Func<TResult> workItem)
            => InvokeAsync(() => Task.FromResult(workItem()));

        public override async Task<TResult> InvokeAsync<TResult>(Func<Task<TResult>> workItem)
        {
            if (CheckAccess())
            {
                return await workItem();
            }

            var completion = new TaskCompletionSource<TResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            _control.BeginInvoke(new Action(async () =>
            {
                try
                {
                    completion.SetResult(await workItem());
                }
                catch (Exception ex)
                {
                    // Here and when the caller is already on the UI thread, a failing work item
                    // only faults the returned task. The package's WindowsFormsDispatcher also
                    // rethrows the exception on the UI thread.
                    completion.SetException(ex);
                }
            }));
            return await completion.Task;
        }
    }
}
