using System;
using System.Collections.Generic;

using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;

namespace DALLALIN.RMS.Models.ViewModels.Deposit
{
	/// <summary>
	/// 定金/待定台单里的操作记录
	/// </summary>
	public class DepositOrderRecordItem
	{
		/// <summary>
		/// 操作类型
		/// </summary>
		public DepositOperationType OperateType { get; set; }

		/// <summary>
		/// 收款状态 B模式版有
		/// </summary>
		public DepositPaymentStatus PayStatus { get; set; }

		/// <summary>
		/// 消费状态
		/// </summary>
		public DepositConsumptionStatus ConsumptionStatus { get; set; }

		/// <summary>
		/// 退款状态
		/// </summary>
		public DepositRefundStatus RefundStatus { get; set; }

		/// <summary>
		/// 转入转出状态
		/// </summary>
		public DepositTransferStatus TransferStatus { get; set; }

		/// <summary>
		/// 付款方式ID
		/// </summary>
		public long PaymentPatternId { get; set; }

		/// <summary>
		/// 付款方式名称
		/// </summary>
		public string PaymentPatternName { get; set; }

		/// <summary>
		/// 操作人ID
		/// </summary>
		public long OperatorId { get; set; }

		/// <summary>
		/// 操作人名称
		/// </summary>
		public string OperatorName { get; set; }

		/// <summary>
		/// 操作的收款金额
		/// </summary>
		public decimal OperateAmount { get; set; }

		/// <summary>
		/// 操作时间
		/// </summary>
		public DateTime OperateTime { get; set; }

		/// <summary>
		/// 操作备注
		/// </summary>
		public string Remark { get; set; }
	}
	/// <summary>
	/// 定金/待定台单 的日志
	/// </summary>
	public class DepositOrderLogItem
	{
		/// <summary>
		/// 修改的内容
		/// </summary>
		public string Content { get; set; }

		/// <summary>
		/// 操作人ID
		/// </summary>
		public long CreatedBy { get; set; }

		/// <summary>
		/// 操作人名称
		/// </summary>
		public string CreatedByName { get; set; }

		/// <summary>
		/// 操作时间
		/// </summary>
		public DateTime CreatedOn { get; set; }
	}

	/// <summary>
	/// One row of the deposit or pending-table order list. Type and Status are kept as enums, and
	/// TypeDes and StatusDes are read-only text derived from them, so only the enum values need
	/// setting.
	/// </summary>
	public class DepositOrderListViewModel
	{

        /// <summary>
        /// 定金单id
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 单号
        /// </summary> 
        public string SerialNumber { get; set; }
        /// <summary>
        /// 预付类型
        /// </summary>
        public DepositType Type { get; set; }
        /// <summary>
        /// Computed on every read from Type through GetDesc, so it always matches Type and cannot
        /// be assigned on its own.
        /// </summary>
        public string TypeDes => this.Type.GetDesc();

        /// <summary>
        /// 定金状态
        /// </summary>
        public BusinessLogicCommon.Enums.Booking.DepositOrderStatus Status { get; set; }
        /// <summary>
        /// Computed on every read from Status through GetDesc, so it never drifts from Status.
        /// </summary>
        public string StatusDes => Status.GetDesc();

        /// <summary>
        /// 桌台(没有绑定 则为空)
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// 备注 
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// 客户姓名
        /// </summary>
        public string CustomerName { get; set; }

        /// <summary>
        /// 客户电话
        /// </summary>
        public string CustomerPhone { get; set; }

        /// <summary>
        /// 剩余金额
        /// </summary> 
        public decimal RemainAmount { get; set; }

        /// <summary>
        /// 收款金额
        /// </summary>
        public decimal ReceiveAmount { get; set; }

        /// <summary>
        /// 付款方式名称
        /// </summary>
        public string PaymentPatternName { get; set; }

        /// <summary>
        /// 付款方式类型（PaymentPatternType）
        /// </summary>
        public int PaymentPatternType { get; set; }
    }



	/// <summary>
	/// One page of orders together with per-status counts. The counts are grouped by status
	/// according to the business, independent of the page shown.
	/// </summary>
	public class DepositOrderListSummaryResponseModel
	{
		/// <summary>
		/// 定金/待定台/台单分页列表
		/// </summary>
		public PagedList<DepositOrderListViewModel> PagedList { get; set; }

		/// <summary>
		/// 根据业务不同 按照状态分组统计count数据
		/// </summary>
		public List<DepositOrderListStatusCountItem> StatusCountList { get; set; }
		/// <summary>
		/// Nested count item for a single status. Its display text joins the status description and
		/// the count.
		/// </summary>
		public class DepositOrderListStatusCountItem
		{
			/// <summary>
			/// This status is the enum named DepositOrderStatus in scope, while
			/// DepositOrderListViewModel.Status spells out the Booking namespace in full.
			/// </summary>
			public DepositOrderStatus Status { get; set; }

			/// <summary>
			/// Count of orders in this status. It appears in brackets in StatusDes.
			/// </summary>
			public int Count { get; set; }

			/// <summary>
			/// Status description with the count in brackets, for example a count of 3 renders as
			/// "description(3)". It is recomputed on each read.
			/// </summary>
			public string StatusDes => $"{Status.GetDesc()}({Count})";
		}
	}

	/// <summary>
	/// 获取 定金/待定台单列表 的参数对象
	/// </summary>
	public class DepositOrderListParamModel
	{
		/// <summary>
		/// 搜索台单类型
		/// </summary>
		public DepositType Type { get; set; }

		/// <summary>
		/// 搜索台单状态
		/// </summary>
		public DepositOrderStatus Status { get; set; }

		/// <summary>
		/// 搜索客户电话号码或者名称。
		/// </summary>
		public string SearchKeyWord { get; set; }

		/// <summary>
		/// 默认25
		/// </summary>
		public int PageSize { get; set; } = 25;

		/// <summary>
		/// 默认1
		/// </summary>
		public int PageNum { get; set; } = 1;

		/// <summary>
		/// 除外的台单id
		/// </summary>
		public List<long> ExceptDepositIds { get; set; }

		/// <summary>
		/// 创建订单人员
		/// </summary>
		public long CreateBy { get; set; }
		/// <summary>
		/// 消费门店
		/// </summary>
		public long ConsumptionId { get; set; }

		/// <summary>
		///  订单是否含有剩余金额
		/// </summary>
		public bool HasRemainAmount { get; set; }
        /// <summary>
        /// 查询开始时间
        /// </summary>
        public DateTime BeginTime { get; set; }
        /// <summary>
        /// 查询结束时间
        /// </summary>
        public DateTime EndTime { get; set; }
        /// <summary>
        /// 收款班次（0 为不限）
        /// </summary>
        public long HandoverId { get; set; }
    }
}
