/*
 * Serves MPOS read and lookup requests. Most methods turn the request into a parameter object or
 * id, delegate to a business service or cache, and wrap the answer in a response type. The two
 * shop-info methods build the same doubly DES-encrypted shop identity payload; the password
 * variant first verifies a staff login against the cached staff list. Sold-out configuration is
 * returned as a compressed binary blob rather than plain JSON.
 */
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.MPos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    public partial class MPosService : BaseWebApiServiceFacade
    {
        /// <summary>
        /// MPos 点单专用消费流水加载
        /// </summary>
        public async Task<OrderLogicResult> GetOrderLogic(GetOrderLogicRequest request)
        {
            // 根据消费流水 Id 加载消费逻辑
            var consumptionLogic = await ConsumptionService.CreateConsumptionLogicByConsumptionId(request.ConsumptionId, null, null);
            
            // 序列化为 JSON 字符串
            string jsonString = DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ConsumptionLogic.SerializeAmountLogic(consumptionLogic) ?? string.Empty;
            
            // A null serialization result becomes an empty string, so OrderLogicData is never
            // null. Unlike the other order methods, the logic is loaded straight from
            // ConsumptionService by id, not through GetConsumptionServiceAsync.
            return new OrderLogicResult
            {
                OrderLogicData = jsonString
            };
        }

        /// <summary>
        /// MPos 获取下单必点菜品
        /// </summary>
        public async Task<GetSaveOrderMustItemsResult> GetSaveOrderMustItems(GetSaveOrderMustItemsRequest request)
        {
            if (request == null) throw new DALLALIN.RMS.Common.Exceptions.MessageException("参数错误");
            
            // 加载消费流水并获取保存必点菜品
            var consumptionService = await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType);
            
            // A null list from the service is replaced with an empty one, so MustItems is never
            // null.
            var mustItems = consumptionService.GetMustOrderItemForSaveOrder() ?? new List<DALLALIN.RMS.Models.ViewModels.Consumption.SaveOrderMustItemVModel>();

            return new GetSaveOrderMustItemsResult
            {
                MustItems = mustItems
            };
        }

        /// <summary>
        /// MPos 获取云端配置信息
        /// </summary>
        public async Task<GetShopInfoFromCloudResult> GetShopInfoFromCloud(GetShopInfoFromCloudRequest request)
        {
            // The work is synchronous, and the request is not read at all.
            await Task.CompletedTask;

            // 不依赖请求参数
            string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(new
            {
                OrgId = SecurityUtil.DesEncrypt("<SHOP_KEY_CIPHER_KEY>", ShopConfig.Instance.ShopKey),
                BranchCode = SecurityUtil.DesEncrypt("<SHOP_CODE_CIPHER_KEY>", ShopConfig.Instance.ShopCode),
                BranchName = SecurityUtil.DesEncrypt("<SHOP_NAME_CIPHER_KEY>", ShopConfig.Instance.ShopName),
                CloudBranchId = SecurityUtil.DesEncrypt("<ORG_ID_CIPHER_KEY>", ShopConfig.Instance.OrgId.ToString()),
                AppCode = SecurityUtil.DesEncrypt("<APP_CODE_CIPHER_KEY>", DataCache.Instance.OfflineConfig.ApiRunFlag)
            });

            // Each field was DES-encrypted with its own fixed key, and the whole JSON is encrypted
            // again here. A client must decrypt the outer layer first, then each field.
            return new GetShopInfoFromCloudResult
            {
                Result = SecurityUtil.DesEncrypt("<RESULT_CIPHER_KEY>", jsonString)
            };
        }
        public async Task<GetShopInfoFromCloudResult> GetShopInfoFromCloudByPassword(GetShopInfoFromCloudRequest request)
        {
            // All three values are required, and whitespace-only values count as missing.
            if (request.ShopCode.IsNullOrWhiteSpace() || request.UserName.IsNullOrWhiteSpace() || request.Password.IsNullOrWhiteSpace())
            {
                throw new DALLALIN.RMS.Common.Exceptions.MessageException("参数错误");
            }

            // UserName is treated as the staff serial when looking up the cached staff record.
            var staff = DataCache.Instance.GetStaffBySerial(request.UserName);
            if (staff is null) 
            { 
                throw new DALLALIN.RMS.Common.Exceptions.MessageException("员工不存在！");
            }

            // An IsEnable value of 0 marks a disabled account.
            if (staff.IsEnable == 0)
            {
                throw new DALLALIN.RMS.Common.Exceptions.MessageException("用户已被停用！");
            }

            // The stored LoginPassword holds an MD5 hash of the password. The comparison ignores
            // case, so upper- and lower-case hex both match.
            if (!staff.LoginPassword.Equals(SecurityUtil.ConvertToMD5(request.Password), StringComparison.OrdinalIgnoreCase))
            {
                throw new DALLALIN.RMS.Common.Exceptions.MessageException("密码输入错误！");
            }

            string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(new
            {
                OrgId = SecurityUtil.DesEncrypt("<SHOP_KEY_CIPHER_KEY>", ShopConfig.Instance.ShopKey),
                BranchCode = SecurityUtil.DesEncrypt("<SHOP_CODE_CIPHER_KEY>", ShopConfig.Instance.ShopCode),
                BranchName = SecurityUtil.DesEncrypt("<SHOP_NAME_CIPHER_KEY>", ShopConfig.Instance.ShopName),
                CloudBranchId = SecurityUtil.DesEncrypt("<ORG_ID_CIPHER_KEY>", ShopConfig.Instance.OrgId.ToString()),
                AppCode = SecurityUtil.DesEncrypt("<APP_CODE_CIPHER_KEY>", DataCache.Instance.OfflineConfig.ApiRunFlag)
            });


           // Once the login checks pass, the payload is identical to GetShopInfoFromCloud.
           return new GetShopInfoFromCloudResult
           {
               Result = SecurityUtil.DesEncrypt("<RESULT_CIPHER_KEY>", jsonString)
           };
        }


        /// <summary>
        /// MPos 快餐挂单列表查询
        /// </summary>
        public async Task<SnackHangOrderListResponse> GetSnackHangOrderList()
        {
            // This simply forwards to GetSnackHangOrders with no filtering.
            return await GetSnackHangOrders();
        }

        /// <summary>
        /// MPos 获取取餐单列表
        /// </summary>
        public async Task<MposTakeNumberListResult> GetMposTakeNumberList(MposTakeNumberListRequest request)
        {
            // Non-positive paging values fall back to defaults. For example, PageNum 0 and
            // PageSize -5 become page 1 with TableOrderVersionHistoryLimit rows.
            var param = new DALLALIN.RMS.Models.ParamModel.TakeNumber.TakeNumberListParamModel
            {
                BusinessDate = request.BusinessDate,
                PageNum = request.PageNum > 0 ? request.PageNum : 1,
                PageSize = request.PageSize > 0 ? request.PageSize : TableOrderVersionHistoryLimit,
                TakeMeelStatusItems = request.TakeMeelStatusItems,
                IsAsc = request.IsAsc,
                Source = request.Source,
                TakeMeelType = request.TakeMeelType,
                SearchNumber = request.SearchNumber
            };

            var orders = await new DALLALIN.RMS.Business.Services.TakeNumber.TakeNumberService().GetTakeNumberOrderList(param);

            // TotalCount is read back from the parameter object after the query, not counted from
            // the returned list.
            return new MposTakeNumberListResult
            {
                Orders = orders,
                TotalCount = param.TotalCount
            };
        }



        /// <summary>
        /// MPos 根据 Id 获取预点菜单
        /// </summary>
        public async Task<PosPreorderMenuInfo> GetPreOrderMenu(long id)
        {
            // Whatever GetById returns, including null, is passed to the caller unchanged.
            return await new DALLALIN.RMS.Business.Services.PreOrderMenuService().GetById(id);
        }

        /// <summary>
        /// MPos 打单记录查询
        /// 查询指定订单的打印记录
        /// </summary>
        public async Task<PrintOrderRecordResult> PrintOrderRecord(PrintOrderRecordRequest request)
        {
            var orderIds = request.OrderIds;
            // OrderIds are passed through without validation or de-duplication.
            var result = await DALLALIN.RMS.Business.Services.Print.PrintRecordService.GetPrintOrderRecordListByOrderId(orderIds);
            return new PrintOrderRecordResult
            {
                List = result
            };
        }

        /// <summary>
        /// MPos 打印记录图片
        /// 返回 base64 格式的图片内容
        /// </summary>
        public async Task<PrintRecordImageResult> PrintRecordImage(PrintRecordImageRequest request)
        {
            // The integer PrintTicketType is cast to the enum without a range check.
            var base64 = await PrintPreviewService.GetPrintRecordImageBase64(request.PrintContent, request.PrinterId, (DALLALIN.RMS.BusinessLogicCommon.Enums.PrintTicketType)request.PrintTicketType);
            return new PrintRecordImageResult
            {
                ImageBase64 = base64
            };
        }


        public async Task<GetSaleoutConfigsResult> GetSaleoutConfigs()
        {

            // Only sold-out records with StatusCode 1 are returned.
            var configs = await new DALLALIN.RMS.Business.DishSaleOutBusiness().QueryAsync<PosDishSaleOutInfo>(p => p.StatusCode == 1);

            var apiData = configs.Select(DALLALIN.RMS.Business.Mappers.DishSaleOutMapper.MapToVModel).ToList();
            // The mapped list is MessagePack-serialized, Zstd-compressed and then Base64-encoded.
            // A client must Base64-decode, decompress and then deserialize, in that order.
            var bytes = DALLALIN.RMS.BusinessLogicCommon.MessagePackSerializerHelper.MessagePackSerialize(apiData);
            var results=new GetSaleoutConfigsResult
            {
                Data = Convert.ToBase64String(DALLALIN.RMS.Common.CompressUtil.CompressByZstd(bytes))
            };
            return results;
        }

    }
}
