/*
 * Coordinates modal dialogs on top of BootstrapBlazor and sends error and info toasts through
 * MsgEvent. Each dialog takes an idle DialogComp host from a pool that the UI registers, gets a
 * stacking z-index from a shared map, and reports its result back through a TaskCompletionSource
 * passed in as the ReturnTask parameter. The confirm and loading helpers all go through
 * ShowDialog. The loading variants run the caller's work in the after-show callback, so the
 * overlay is up before the work starts. _listShowDialog records rendered dialogs in the order they
 * open, so the Close helpers can unwind the stack from the top.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.EventsManager;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using System.Collections.Concurrent;
namespace DALLALIN.RMS.POS.Components.Cores
{
	public class AlertDialog
	{
		/// <summary>
		/// 执行超时120秒
		/// </summary>
		private const int EXECUTE_TIMEOUT = 120_000;

		/// <summary>
		/// Static, so z-index numbering is shared by every AlertDialog instance; the keys are the
		/// pool hosts currently checked out by ShowDialog.
		/// </summary>
		private static Dictionary<DialogComp, int> dialogIndexMap = new Dictionary<DialogComp, int>();
		private static readonly object dialogIndexMapLocker = new();
		/// <summary>
		/// Reads the static map, so the count covers dialogs from all instances.
		/// </summary>
		public int DisplayDialogCount => dialogIndexMap.Count;

		/// <summary>
		/// Idle hosts. A dialog can be shown only while one is queued, so the number of registered
		/// hosts caps how many dialogs can be open at once.
		/// </summary>
		private ConcurrentQueue<DialogComp> _queueDialog = new();
		private static readonly object showDialogLocker = new();
		/// <summary>
		/// Rendered dialog components in the order their references were captured; the last entry
		/// is treated as the topmost dialog.
		/// </summary>
		private List<BaseDialog> _listShowDialog = new();
		public void RegisterDialog(DialogComp dialogComp)
		{
			_queueDialog.Enqueue(dialogComp);
		}

		public void UnRegisterDialog(DialogComp dialogComp)
		{
			// Rebuilds the queue without this host. A host that ShowDialog has checked out is not
			// in the queue at that moment, and ShowDialog's finally block puts it back.
			_queueDialog = new ConcurrentQueue<DialogComp>(_queueDialog.Where(d => d != dialogComp));
		}
		/// <summary>
		/// Returns the live list, not a copy.
		/// </summary>
		public List<BaseDialog> ListShowDialog => _listShowDialog;

		/// <summary>
		/// 当前是否正在显示加载遮罩
		/// </summary>
		private static bool isLoading = false;

		/// <summary>
		/// 显示错误消息
		/// </summary>
		/// <param name="msg"></param>
		/// <returns></returns>
		public Task ShowErrorMessage(string msg)
		{
			// Toasts go through MsgEvent by event name rather than through the dialog pool, so
			// they need no idle host.
			return MsgEvent.Send("ShowErrorMessage", msg);
		}

		public async Task ShowErrorMessage(System.Exception ex)
		{
			// An exception whose message is empty or whitespace produces no toast.
			if (!ex.Message.IsNullOrWhiteSpace())
			{
				await MsgEvent.Send("ShowErrorMessage", ex.Message).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// 显示消息
		/// </summary>
		/// <param name="msg"></param>
		/// <returns></returns>
		public Task ShowInfoMessage(string msg)
		{
			return MsgEvent.Send("ShowInfoMessage", msg);
		}
		/// <summary>
		/// 显示确认弹窗
		/// </summary>
		/// <param name="showCancel">是否显示取消按钮</param>
		/// <param name="msg">消息</param>
		/// <param name="title">标题</param>
		/// <returns></returns>
		public async Task<DialogResult> ShowConfirm(string msg, string title = "操作提示", bool showCancel = true, bool showConfirm = true, Size size = Size.Small, string confirmText = "确认", string cancelText = "取消")
		{
			// The keys must match the parameter names of ConfirmDialogComp, because ShowDialog
			// adds each entry as a component attribute.
			var option = new DialogCompOption()
			{
				Title = title,
				Size = size,
				ComponentParamters = new()
				{
					["Message"] = msg,
					["ShowCancel"] = showCancel,
					["ConfirmText"] = confirmText,
					["CancelText"] = cancelText,
					["ShowConfirm"] = showConfirm
				}
			};
			return await this.ShowDialog<ConfirmDialogComp, DialogResult>(option);
		}
		/// <summary>
		/// 显示确认弹窗
		/// </summary>
		/// <param name="messageFragment">消息片段</param>
		/// <param name="title">标题</param>
		/// <returns></returns>
		public async Task<DialogResult> ShowConfirm(RenderFragment messageFragment, string title = "操作提示", bool showCancel = true,  bool showConfirm = true, Size size = Size.Small, string confirmText = "确认", string cancelText = "取消")
		{
			// Passes MessageFragment instead of Message; everything else matches the string
			// overload.
			var option = new DialogCompOption()
			{
				Title = title,
				Size = size,
				ComponentParamters = new()
				{
					["MessageFragment"] = messageFragment,
					["ShowCancel"] = showCancel,
					["ConfirmText"] = confirmText,
					["CancelText"] = cancelText,
					["ShowConfirm"] = showConfirm
				}
			};
			return await this.ShowDialog<ConfirmDialogComp, DialogResult>(option);
		}


		/// <summary>
		/// 获取当前是否正在显示加载遮罩
		/// </summary>
		public static bool IsLoading => isLoading;


		/// <summary>
		/// Shows the overlay and runs func inside the after-show callback, so func starts only once
		/// the overlay is rendered. Exceptions from func become an error toast instead of
		/// propagating.
		/// </summary>
		public async Task Loading(Func<Task> func, string message = "加载中...")
		{
			var option = new DialogCompOption()
			{
				ShowHeader = false,
				Size = Size.ExtraSmall,
				ModalClass = "m-bs-custom-modal m-bs-loading-modal",
				ComponentParamters = new()
				{
					["Message"] = message
				}
			};
			isLoading = true;//没有更好的方法，否则不会按顺序进行
			await this.ShowDialog<LoadingComp, DialogResult>(option, async (self) =>
			{
				try
				{
					if (func != null)
					{
						await func();
					}
				}
				catch (Exception ex)
				{
					await this.ShowErrorMessage(ex);
				}
				finally
				{
					try
					{
						if (self != null)
						{
							// Errors while closing are swallowed, so isLoading is still reset
							// below.
							await self.Close(DialogResult.Close);
						}
					}
					catch { }
					isLoading = false;
				}
			});
		}
		/// <summary>
		/// Starts the overlay without awaiting ShowDialog, because that task only ends with the
		/// dialog's result; it polls for the component reference instead. The caller owns the
		/// returned LoadingComp and must close it.
		/// </summary>
		public async Task<LoadingComp> Loading(string message = "加载中...")
		{
			var option = new DialogCompOption()
			{
				ShowHeader = false,
				Size = Size.ExtraSmall,
				ModalClass = "m-bs-custom-modal m-bs-loading-modal",
				ComponentParamters = new()
				{
					["Message"] = message
				}
			};
			LoadingComp result = null;
			//没有更好的方法，否则不会按顺序进行
			this.ShowDialog<LoadingComp, DialogResult>(option, (self) =>
			{
				result = self;
				return Task.CompletedTask;
			});
			int counter = 0;
			// Polls every 10 ms. After 1501 polls, about 15 seconds, it logs the timeout and
			// returns null.
			while (result == null)
			{
				await Task.Delay(10);
				counter++;
				if (counter > 1500)
				{
					LogUtil.Error("超时15秒无法获取加载结果");
					break;
				}
			}
			return result;
		}
		/// <summary>
		/// Like the Func&lt;Task&gt; overload but hands back func's result. It returns default when
		/// func is null or throws, and it does not touch isLoading.
		/// </summary>
		public async Task<T> Loading<T>(Func<Task<T>> func, string message = "加载中...")
		{
			T result;
			var option = new DialogCompOption()
			{
				ShowHeader = false,
				Size = Size.ExtraSmall,
				ModalClass = "m-bs-custom-modal m-bs-loading-modal",
				ComponentParamters = new()
				{
					["Message"] = message
				}
			};
			result = default;
			await this.ShowDialog<LoadingComp, DialogResult>(option, async (self) =>
			{
				try
				{
					if (func != null)
					{
						result = await func();
					}
				}
				catch (Exception ex)
				{
					await this.ShowErrorMessage(ex);
				}
				finally
				{
					if (self != null)
					{
						await self.Close(DialogResult.Close);
					}
				}
			});
			return result;
		}

		/// <summary>
		/// 在加载的时候比较好
		/// </summary>
		/// <param name="func"></param>
		/// <param name="catchFunc"></param>
		/// <param name="finallyAction"></param>
		/// <param name="loadingMsg"></param>
		/// <param name="showLoadingTimer">超时毫秒数，小于这个时间就成功，不显示加载，超市就显示加载，同步</param>
		/// <returns></returns>
		public async Task<T> InvokeInLoading<T>(
			Func<Task<T>> func,
			Func<Task> catchFunc = null,
			Func<Task> finallyAction = null,
			string loadingMsg = "加载中，请稍后...", int showLoadingTimer = 0)
		{
			// With a positive showLoadingTimer the work starts at once, and the overlay appears
			// only if it is still running after that many milliseconds. For example, with 300,
			// work that ends at 100 ms shows nothing, while work that ends at 500 ms shows the
			// overlay from about 300 ms on.
			if (showLoadingTimer > 0)
			{
				LoadingComp loading = null;
				try
				{
					if (func == null)
					{
						return default;
					}
					var task = func?.Invoke();
					// The source cancels itself when the timer elapses. WhenAny ends either when
					// the polling loop sees the task finished or when the cancelled delay
					// completes, and IsCancellationRequested below tells which one happened.
					CancellationTokenSource cts = new(TimeSpan.FromMilliseconds(showLoadingTimer));
					await Task.WhenAny(Task.Delay(showLoadingTimer, cts.Token), Task.Run(async () =>
					{
						while (!task.IsCompleted && !cts.Token.IsCancellationRequested)
						{
							await Task.Delay(5);
						}
					}));

					if (cts.IsCancellationRequested)
					{
						// The second wait is capped at EXECUTE_TIMEOUT. On timeout the work itself
						// is not cancelled; only the wait stops and the MessageException is
						// raised.
						cts = new(TimeSpan.FromMilliseconds(EXECUTE_TIMEOUT));
						loading = await Loading(loadingMsg);
						await Task.WhenAny(Task.Delay(EXECUTE_TIMEOUT, cts.Token), Task.Run(async () =>
						{
							while (!task.IsCompleted && !cts.Token.IsCancellationRequested)
							{
								await Task.Delay(5);
							}
						}));

						if (cts.IsCancellationRequested)
						{
							throw new MessageException("执行超时");
						}
					}
					// Unwraps the AggregateException so the catch blocks see the original
					// exception type, which lets a MessageException take the warning path.
					if (task.IsFaulted)
					{
						throw task.Exception?.InnerException == null ? task.Exception : task.Exception.InnerException;
					}
					return await task;
				}
				catch (MessageException mex)
				{
					// A MessageException is shown and logged as a warning with its full text. Any
					// other exception is shown and logged as an error with its message only. Both
					// paths run catchFunc and return default.
					await ShowErrorMessage(mex.Message);
					LogUtil.Warn(mex.ToString());
					if (catchFunc != null)
					{
						await catchFunc.Invoke();
					}
					return default;
				}
				catch (System.Exception ex)
				{
					await ShowErrorMessage(ex.Message);
					LogUtil.Error(ex.Message);
					if (catchFunc != null)
					{
						await catchFunc.Invoke();
					}
					return default;
				}
				finally
				{
					// The overlay exists only if the timer elapsed, and it is closed before
					// finallyAction runs.
					if (loading != null)
					{
						await loading?.Close();
					}
					if (finallyAction != null)
					{
						await finallyAction.Invoke();
					}
				}
			}
			// Without a timer the overlay shows at once. Errors are handled inside the delegate,
			// so Loading<T> sees a normal completion and returns the delegate's default.
			return await Loading(async () =>
			{
				try
				{
					return await func?.Invoke();
				}
				catch (MessageException mex)
				{
					await ShowErrorMessage(mex.Message);
					LogUtil.Warn(mex.ToString());
					if (catchFunc != null)
					{
						await catchFunc.Invoke();
					}
					return default;
				}
				catch (System.Exception ex)
				{
					await ShowErrorMessage(ex.Message);
					LogUtil.Error(ex.Message);
					if (catchFunc != null)
					{
						await catchFunc.Invoke();
					}
					return default;
				}
				finally
				{
					if (finallyAction != null)
					{
						await finallyAction.Invoke();
					}
				}
			}, loadingMsg);
		}
		/// <summary>
		/// Follows the same timer and overlay flow as the generic overload, with no result value.
		/// </summary>
		public async Task InvokeInLoading(
			Func<Task> func,
			Func<Task> catchFunc = null,
			Func<Task> finallyAction = null,
			string loadingMsg = "加载中，请稍后...", int showLoadingTimer = 0)
		{
			if (showLoadingTimer > 0)
			{
				LoadingComp loading = null;
				try
				{
					var task = func?.Invoke();
					CancellationTokenSource cts = new(TimeSpan.FromMilliseconds(showLoadingTimer));
					await Task.WhenAny(Task.Delay(showLoadingTimer, cts.Token), Task.Run(async () =>
					{
						while (!task.IsCompleted && !cts.Token.IsCancellationRequested)
						{
							await Task.Delay(5);
						}
					}));

					if (cts.IsCancellationRequested)
					{
						cts = new(TimeSpan.FromMilliseconds(EXECUTE_TIMEOUT));
						loading = await Loading(loadingMsg);
						await Task.WhenAny(Task.Delay(EXECUTE_TIMEOUT, cts.Token), Task.Run(async () =>
						{
							while (!task.IsCompleted && !cts.Token.IsCancellationRequested)
							{
								await Task.Delay(5);
							}
						}));

						if (cts.IsCancellationRequested)
						{
							throw new MessageException("执行超时");
						}
					}
					if (task.IsFaulted)
					{
						throw task.Exception?.InnerException == null ? task.Exception : task.Exception.InnerException;
					}
					await task;
				}
				catch (MessageException mex)
				{
					await ShowErrorMessage(mex.Message);
					LogUtil.Warn(mex.ToString());
					if (catchFunc != null)
					{
						await catchFunc.Invoke();
					}
				}
				catch (System.Exception ex)
				{
					await ShowErrorMessage(ex.Message);
					LogUtil.Error(ex.Message);
					if (catchFunc != null)
					{
						await catchFunc.Invoke();
					}
				}
				finally
				{
					if (loading != null)
					{
						await loading?.Close();
					}
					if (finallyAction != null)
					{
						await finallyAction.Invoke();
					}
				}
			}
			else
			{
				await Loading(async () =>
				{
					try
					{
						await func?.Invoke();
					}
					catch (MessageException mex)
					{
						await ShowErrorMessage(mex.Message);
						LogUtil.Warn(mex.ToString());
						if (catchFunc != null)
						{
							await catchFunc.Invoke();
						}

					}
					catch (System.Exception ex)
					{
						await ShowErrorMessage(ex.Message);
						LogUtil.Error(ex.Message);
						if (catchFunc != null)
						{
							await catchFunc.Invoke();
						}
					}
					finally
					{
						if (finallyAction != null)
						{
							await finallyAction.Invoke();
						}
					}
				}, loadingMsg);
			}
		}
		/// <summary>
		/// 显示以 DialogResult 为结果的弹窗（调用方不关心结果时使用）
		/// </summary>
		public Task<BootstrapBlazor.Components.DialogResult> ShowDialog<Dialog>(DialogCompOption option) where Dialog : BaseDialog<BootstrapBlazor.Components.DialogResult>
		{
			return ShowDialog<Dialog, BootstrapBlazor.Components.DialogResult>(option, null);
		}
		public async Task<Result> ShowDialog<Dialog, Result>(DialogCompOption option) where Dialog : BaseDialog<Result>
		{
			return await ShowDialog<Dialog, Result>(option, null);
		}
		/// <summary>
		/// Checks out a pool host, gives it the next z-index, and renders Dialog with the option's
		/// parameters. It runs funAfterShow once the component is captured and shown, then returns
		/// whatever the component sets on ReturnTask. It throws MessageException when no host is
		/// idle.
		/// </summary>
		public async Task<Result> ShowDialog<Dialog, Result>(DialogCompOption option, Func<Dialog, Task> funAfterShow) where Dialog : BaseDialog<Result>
		{
			DialogComp dialog;
			
			// 从队列中取出一个空闲对话框实例（原子操作，线程安全）
			_queueDialog.TryDequeue(out dialog);

			// 若从队列中获取的实例为空，说明对话框已用完
			if (dialog == null)
			{
				throw MessageException.GetException("对话框已用完");
			}
		
			try
			{
				Dialog dialogComp = default;
				// 创建TaskCompletionSource，用于统一管理对话框结果和完成逻辑
				TaskCompletionSource<Result> returnTask = new();

				// 将TaskCompletionSource传入参数，供对话框组件内部关闭时赋值结果
				option.ComponentParamters ??= new();
				// Overwrites any ReturnTask entry the caller supplied; the component reports its
				// result through this source.
				option.ComponentParamters["ReturnTask"] = returnTask;

                lock (dialogIndexMapLocker)
                {
                    // The next z-index is one above the highest in use across all instances. An
                    // empty map gives 1, and values {1, 2} give 3, so a new dialog stacks above
                    // the open ones.
                    var maxIndex = dialogIndexMap.Count > 0 ? dialogIndexMap.Values.Max() : 0;
                    maxIndex++;
                    dialogIndexMap[dialog] = maxIndex;
                    option.ZIndex = maxIndex;
                }

                // This is completed only by the reference capture in the default BodyTemplate
                // below.
                TaskCompletionSource<bool> returnTaskAfterRender = new();
				if (option.BodyTemplate == null)
				{
					option.BodyTemplate = builder =>
					{
						int index = 0;
						builder.OpenComponent(index++, typeof(Dialog));
						if (option.ComponentParamters != null)
						{
							foreach (var item in option.ComponentParamters)
							{
								// Sequence numbers grow by one per attribute, and each parameter
								// becomes an attribute of the Dialog component.
								builder.AddAttribute(index++, item.Key, item.Value);
							}
						}
						// Runs once the component instance exists. It records the component as the
						// topmost shown dialog and releases the wait before funAfterShow.
						builder.AddComponentReferenceCapture(index++, com =>
						{
							dialogComp = (Dialog)com;  // 捕获组件实例
							dialog.CurrentDialog = dialogComp;  // 绑定到对话框对象

							if (dialogComp != null)
							{
								lock (showDialogLocker)
								{
									_listShowDialog.Add(dialogComp);
								}
							}
							returnTaskAfterRender.TrySetResult(true);
						});
						builder.CloseComponent();
					};
				}
				if (option.ShowHeader && option.ShowHeaderCloseButton)
				{
					// Replaces any header toolbar the caller supplied with a close button that
					// closes the rendered component.
					option.HeaderToolbarTemplate = builder =>
					{
						int index = 0;
						builder.OpenComponent(index++, typeof(Button));
						builder.AddAttribute(index++, "Color", Color.None);
						builder.AddAttribute(index++, "class", "btn-close");
						builder.AddAttribute(index++, "aria-label", "Close");
						builder.AddAttribute(index++, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(option, async e =>
						{
							if (dialogComp != null)
							{
								await dialogComp.Close();
							}
						}));
						builder.CloseComponent();
					};
				}

				// 显示对话框并等待其完成，注意这里是显示真正的对话框
				await dialog.Show(option, async (currentDialog) =>
				{
					// 若未显示，则回手动回收该对话框实例到队列
					if (!_queueDialog.Contains(dialog))
					{
						// Returns the host to the pool and drops its z-index entry. The Contains
						// check keeps the host from being queued twice, since the finally block
						// does the same.
						_queueDialog.Enqueue(dialog);
					}
					// 关闭对话框
					lock (dialogIndexMapLocker)
					{
						dialogIndexMap.Remove(dialog);
					}
					await currentDialog.Close();
				});
				// 执行显示完成后的操作
				if (funAfterShow != null)
				{
					var rt = await returnTaskAfterRender.Task;
					if(rt)
					{
						// funAfterShow runs only if the option's ShowTask reports true, and only
						// after the reference capture.
						if (await option.ShowTask.Task)
						{
							await funAfterShow(dialogComp);
						}
					}
				}
				// 等待对话框返回最终结果
				return await returnTask.Task;
			}
			finally
			{
				// Runs on success and on any exception, so a checked-out host goes back to the
				// pool and gives up its z-index.
				if(!_queueDialog.Contains(dialog))
				{
					_queueDialog.Enqueue(dialog);
				}
				lock (dialogIndexMapLocker)
				{
					dialogIndexMap.Remove(dialog);
				}
			}
		}

		/// <summary>
		/// Counterpart to the add in the reference capture.
		/// </summary>
		internal void RemoveShowDialog(BaseDialog dialog)
		{
			lock (showDialogLocker)
			{
				_listShowDialog.Remove(dialog);
			}
		}

		/// <summary>
		/// Closes dialogs from the top of _listShowDialog down to, but not including, baseDialog;
		/// if baseDialog is absent it closes all of them. The loop re-reads the last entry each
		/// time, so each Close must remove its dialog from the list, as RemoveShowDialog does, for
		/// the loop to advance.
		/// </summary>
		internal async Task CloseChildDialog(BaseDialog baseDialog)
		{
			while (true)
			{
				var dialog = _listShowDialog.LastOrDefault();
				if (dialog == null)
				{
					break;
				}
				if (dialog == baseDialog)
				{
					break;
				}
				await dialog.Close();
			}
		}

		internal async Task ClosedDialog<T>()
		{
			// Matches the exact runtime type, so subclasses of T are not found. Dialogs above the
			// match are closed first, then the match itself.
			var last = _listShowDialog.LastOrDefault(t => t.GetType() == typeof(T));
			if (last != null)
			{
				await CloseChildDialog(last);
				await last.Close();
			}
		}

		internal bool IsLastDialog(BaseDialog dialog)
		{
			// True when the topmost dialog is the newest one of dialog's runtime type. It compares
			// types, not the instance passed in.
			var baseDialog = _listShowDialog.LastOrDefault(t => t.GetType() == dialog.GetType());
			return baseDialog != null && baseDialog == _listShowDialog.LastOrDefault();
		}

		/// <summary>
		/// Matches the exact runtime type and returns null when no such dialog is shown.
		/// </summary>
		internal BaseDialog GetLastDialog<T>()
		{
			return _listShowDialog.LastOrDefault(t => t.GetType() == typeof(T));
		}

		internal async Task ClosedDialog(BaseDialog dialog)
		{
			// A null dialog is ignored; otherwise the dialogs above it are closed before it.
			if (dialog != null)
			{
				await CloseChildDialog(dialog);
				await dialog.Close();
			}
		}
	}
}
