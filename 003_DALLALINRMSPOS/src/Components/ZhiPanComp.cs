/*
 * Drives a tag reader for the intelligent menu mode. When the local config enables that mode, it
 * creates the reader, connects, and runs a System.Timers.Timer that either retries the connection
 * every 5000 ms or takes an inventory every 800 ms. Each poll compares the uids seen against
 * _activeTags, reads block 1 of each new tag and raises OnTagRead, and raises OnTagRemoved for
 * tags that have gone; a lost connection reports every active tag as removed and switches to
 * reconnect mode. _timerLock guards the timer, _isDisposed and _activeTags, while _readerLock
 * keeps a timer tick and WriteBlockToAllTags from using the reader at the same time. Events are
 * raised through InvokeAsync because ticks run on timer threads.
 */
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores.ZhiPan;
using System.Timers;

namespace DALLALIN.RMS.POS.Components
{
	public class ZhiPanComp : BaseComponent, IAsyncDisposable
	{
		/// <summary>
		/// Stays null when the mode is off or the factory throws; the timer is then never started,
		/// and the public methods check for null.
		/// </summary>
		private AbstractZhiPanReader? _reader;
		private System.Timers.Timer? _timer;
		/// <summary>
		/// Maps each uid to the block data read when the tag was first seen; a key being present
		/// means OnTagRead has already fired for that tag.
		/// </summary>
		private readonly Dictionary<string, string> _activeTags = new();
		private readonly object _timerLock = new();
		/// <summary>
		/// 读写器操作互斥：轮询一拍（盘点/读块/重连）与写卡不交错
		/// </summary>
		private readonly SemaphoreSlim _readerLock = new(1, 1);
		/// <summary>
		/// Decides what a tick does and which interval follows it; written outside _timerLock.
		/// </summary>
		private bool _isReconnecting;
		private bool _isDisposed;

		/// <summary>
		/// 智盘读取块（固定读取 1 块）
		/// </summary>
		private const int TargetBlockIndex = 1;
		private const int TargetBlockCount = 1;
		private const int PollIntervalMs = 800;
		private const int ReconnectIntervalMs = 5000;

		[Parameter] public EventCallback<ZhiPanConnectionEventArgs> OnConnectionChanged { get; set; }
		[Parameter] public EventCallback<ZhiPanTagReadEventArgs> OnTagRead { get; set; }
		[Parameter] public EventCallback<ZhiPanTagReadEventArgs> OnTagRemoved { get; set; }

		/// <summary>
		/// 清空当前“激活标签”自增状态（全新结算 / 取消结算时调用），
		/// 之后扫到的标签会被当成新标签重新触发 OnTagRead。
		/// 解决：上一轮已被写掉的标签（或已成功出块的标签）残留在 _activeTags 里，
		/// 导致下一轮结算放卡时不再触发 OnTagRead 的问题。
		/// </summary>
		public void ResetActiveTags()
		{
			lock (_timerLock)
			{
				_activeTags.Clear();
			}
		}

		protected override async Task OnInitializedAsync()
		{
			await base.OnInitializedAsync();

			await Invoke(async () =>
			{
				var localConfig = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn());
				if (!localConfig.IsShowIntelligentMenuMode)
					return;

				// 工厂方法：未启用时抛 NotSupportedException，早期判定
				try
				{
					_reader = ZhiPanHelper.CreateCurrentReader();
				}
				catch (NotSupportedException ex)
				{
					await RaiseConnectionChanged(false, ex.Message);
					return;
				}

				// 首次连接
				var ok = await DoReconnectAsync();
				// A failed first connection still starts the timer, in reconnect mode, so
				// connecting is retried every 5000 ms.
				StartTimer(isReconnectMode: !ok);
			});
		}

		private void StartTimer(bool isReconnectMode)
		{
		lock (_timerLock)
		{
			if (_isDisposed)
				return;

			// Any earlier timer is disposed before being replaced, so the old one stops firing.
			_timer?.Dispose();
			_isReconnecting = isReconnectMode;
			_timer = new System.Timers.Timer
			{
				Interval = isReconnectMode ? ReconnectIntervalMs : PollIntervalMs,
				AutoReset = true,
			};
			_timer.Elapsed += Timer_Elapsed;
			_timer.Start();
		}
	}

	/// <summary>
	/// async void because it handles the Elapsed event. The timer is stopped first so a slow tick
	/// is never overlapped by the next one, and the finally block restarts it.
	/// </summary>
	private async void Timer_Elapsed(object? sender, ElapsedEventArgs e)
	{
		lock (_timerLock)
		{
			if (_isDisposed || _timer == null)
				return;
			_timer.Stop();
		}

		// 写卡进行中时，本拍等它写完再操作读写器
		await _readerLock.WaitAsync();
		try
		{
			if (_isReconnecting)
			{
				await DoReconnectAsync();
			}
			else
			{
				await DoPollOnceAsync();
			}
		}
		catch
		{
			// 轮询异常不崩组件
		}
			finally
			{
				_readerLock.Release();
				lock (_timerLock)
				{
					if (!_isDisposed && _timer != null)
					{
						// The interval is re-chosen after every tick, so a successful reconnect
						// returns to 800 ms polling and a disconnect moves to 5000 ms.
						_timer.Interval = _isReconnecting ? ReconnectIntervalMs : PollIntervalMs;
						_timer.Start();
					}
				}
			}
		}

		private async Task<bool> DoReconnectAsync()
		{
			// Raises a connection event on every attempt, so while the reader stays unreachable a
			// failure carrying GetLastError is reported every 5000 ms.
			var ok = await _reader!.ConnectAsync();
			if (ok)
			{
				_isReconnecting = false;
				await RaiseConnectionChanged(true, string.Empty);
			}
			else
			{
				await RaiseConnectionChanged(false, _reader.GetLastError());
			}
			return ok;
		}

		private async Task DoPollOnceAsync()
		{
			if (!_reader!.IsConnected)
			{
				await HandleDisconnected();
				return;
			}

			// Connection is checked again after the inventory, because the inventory itself may
			// leave the reader disconnected.
			var tags = await _reader.InventoryAsync();
			if (!_reader.IsConnected)
			{
				await HandleDisconnected();
				return;
			}

			// A null result counts as no tags, so every active tag is then treated as removed.
			var currentUids = new HashSet<string>(tags?.Select(t => t.Uid) ?? Enumerable.Empty<string>());

			// 新增标签 - 读块数据，缓存，触发事件
			List<string> newUids;
			lock (_timerLock)
			{
				// Example: active {A, B} and seen {B, C} give new [C] here and removed [A] below;
				// B raises nothing.
				newUids = currentUids.Where(u => !_activeTags.ContainsKey(u)).ToList();
			}
			foreach (var uid in newUids)
			{
				var readResult = await _reader.ReadBlockAsync(uid, TargetBlockIndex, TargetBlockCount);
				// A failed read stores an empty string but still marks the tag active, so it is
				// not read again until it is removed or ResetActiveTags runs.
				var blockData = readResult.Success ? readResult.Data : string.Empty;

				lock (_timerLock)
				{
					_activeTags[uid] = blockData;
				}
				await RaiseTagRead(uid, blockData);
			}

			// 已移开标签
			List<string> removedUids;
			lock (_timerLock)
			{
				removedUids = _activeTags.Keys.Where(u => !currentUids.Contains(u)).ToList();
			}
			foreach (var uid in removedUids)
			{
				// A tag that ResetActiveTags has cleared meanwhile is forgotten, not reported.
				string? blockData;
				lock (_timerLock)
				{
					if (!_activeTags.Remove(uid, out blockData))
						continue;
				}
				await RaiseTagRemoved(uid, blockData);
			}
		}

		/// <summary>
		/// Reports each active tag as removed before clearing them, so listeners never keep a tag
		/// across a disconnect.
		/// </summary>
		private async Task HandleDisconnected()
		{
			// 记录被移除
			List<KeyValuePair<string, string>> removedTags;
			lock (_timerLock)
			{
				removedTags = _activeTags.ToList();
			}
			foreach (var kvp in removedTags)
				await RaiseTagRemoved(kvp.Key, kvp.Value);
			lock (_timerLock)
			{
				_activeTags.Clear();
			}

			// 切换到快速重连模式
			_isReconnecting = true;

			await RaiseConnectionChanged(false, "读写器连接已断开，正在重连...");

			lock (_timerLock)
			{
				if (!_isDisposed && _timer != null)
					_timer.Interval = ReconnectIntervalMs;
			}
		}

		private async Task RaiseConnectionChanged(bool success, string message)
		{
			if (!OnConnectionChanged.HasDelegate)
				return;
			var args = new ZhiPanConnectionEventArgs { Success = success, Message = message };
			await InvokeAsync(() => OnConnectionChanged.InvokeAsync(args));
		}

		private async Task RaiseTagRead(string uid, string blockData)
		{
			if (!OnTagRead.HasDelegate)
				return;
			var args = new ZhiPanTagReadEventArgs { Uid = uid, BlockData = blockData };
			await InvokeAsync(() => OnTagRead.InvokeAsync(args));
		}

		private async Task RaiseTagRemoved(string uid, string blockData)
		{
			if (!OnTagRemoved.HasDelegate)
				return;
			var args = new ZhiPanTagReadEventArgs { Uid = uid, BlockData = blockData };
			await InvokeAsync(() => OnTagRemoved.InvokeAsync(args));
		}

		#region 对外方法 - 供结算逻辑调用

		/// <summary>
		/// 写入前严格校验块数据（调用方写入之前必须调用）
		/// 校验失败时返回 false 并给出错误信息，禁止写卡。
		/// </summary>
		public (bool ok, string errorMessage) ValidateBlockData(string blockData)
		{
			// Returns a failure instead of throwing when the reader was never created.
			if (_reader == null)
				return (false, "智盘未启用或读写器未初始化");
			return _reader.ValidateBlockData(blockData);
		}

		/// <summary>
		/// 遍历当前所有激活标签，逐个写入块数据，并在结束后恢复定时器
		/// </summary>
		public async Task<List<ZhiPanWriteResult>> WriteBlockToAllTags(string blockData)
		{
			// An empty list means no write was tried: no reader, no connection or no active tag.
			var results = new List<ZhiPanWriteResult>();
			if (_reader == null || !_reader.IsConnected)
				return results;

			List<string> uids;
			lock (_timerLock)
			{
				uids = _activeTags.Keys.ToList();
			}

			if (uids.Count == 0)
				return results;

			// 暂停定时器，避免读写冲突；正在进行的一拍（定时器已被它停下）先做完再写
			bool timerWasRunning = false;
			lock (_timerLock)
			{
				// During a tick, the tick has already stopped the timer, so Enabled is false. This
				// method then leaves the restart to the tick's finally block, and the wait below
				// holds the write until that tick ends.
				if (_timer != null && _timer.Enabled)
				{
					timerWasRunning = true;
					_timer.Stop();
				}
			}

			await _readerLock.WaitAsync();
			try
			{
				foreach (var uid in uids)
				{
					// Tags are written one at a time, and the error text is read right after each
					// failed write.
					var success = await _reader.WriteBlockAsync(uid, TargetBlockIndex, blockData);
					results.Add(new ZhiPanWriteResult
					{
						Uid = uid,
						Success = success,
						Message = success ? string.Empty : _reader.GetLastError()
					});
				}
			}
			finally
			{
				_readerLock.Release();
				if (timerWasRunning)
				{
					lock (_timerLock)
					{
						if (!_isDisposed && _timer != null)
							_timer.Start();
					}
				}
			}

			return results;
		}

		#endregion

		public async ValueTask DisposeAsync()
		{
			lock (_timerLock)
			{
				// Setting this under the lock makes a pending tick return and stops a finishing
				// tick or write from restarting the timer.
				_isDisposed = true;
				if (_timer != null)
				{
					_timer.Stop();
					_timer.Close();
					_timer.Dispose();
					_timer = null;
				}
				_activeTags.Clear();
			}

			if (_reader != null)
			{
				// Disconnect errors are swallowed so disposal always completes.
				try { await _reader.DisconnectAsync(); } catch { }
			}

			await ValueTask.CompletedTask;
		}
	}
}
