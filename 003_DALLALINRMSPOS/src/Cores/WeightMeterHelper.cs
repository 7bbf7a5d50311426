using Newtonsoft.Json;

namespace DALLALIN.RMS.POS.Cores
{
	#region 電子秤接口
	/// <summary>
	/// Values are explicit and not contiguous, so existing numbers must not change when brands are
	/// added.
	/// </summary>
	public enum SteelyardBrandEnum
	{
		None = 0,
		顶尖PS1X = 1,
		凯士PRPLUS404 = 2,
		凯士PRPLUS216 = 3,
		耐克斯ADSP = 7,
		顶尖PBX = 8,
		容大PC秤 = 12,
		大华ACS = 13,
		顶尖PBX一秤主动发 = 14,
		大华ACS一A系列 = 15,
		大华地磅 = 16,
		大华ACS一30Ab = 17,
		顶尖OS2 = 18,
		映拓 = 20,
		建宇tcs一15 = 21,
		大华TCS一300Ab = 22,
		迪宝G系列 = 23
	}

	/// <summary>
	/// Status reported for a scale reading. Only 0 means a stable weight.
	/// </summary>
	public enum WeightStatusEnum
	{
		/// <summary>
		/// 称重成功且稳定
		/// </summary>
		稳定 = 0,

		/// <summary>
		/// 待称重
		/// </summary>
		待称重 = 1,

		/// <summary>
		/// 正在称重
		/// </summary>
		称重中 = 2,

		/// <summary>
		/// 数据处理过程出现异常
		/// </summary>
		异常 = 3,

		/// <summary>
		/// 称重超量
		/// </summary>
		负载 = 4,

		/// <summary>
		/// 严重超载
		/// </summary>
		超载 = 5,

		/// <summary>
		/// 称重功能未开启
		/// </summary>
		未启用 = 6
	}
	#endregion
}
