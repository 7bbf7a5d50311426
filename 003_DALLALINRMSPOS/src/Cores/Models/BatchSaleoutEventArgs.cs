using DALLALIN.RMS.BusinessLogicCommon.Models;
using System.Collections.Generic;

namespace DALLALIN.RMS.POS.Cores.Models
{
    //批量沽清事件参数
    public class BatchSaleoutEventArgs
    {
        //是否是取消沽清
        public bool IsCancelSaleout { get; set; }

        //沽清的菜品
        public List<DishPriceModel> Dishes { get; set; }

        //处理沽清的结果
        public bool Result { get; set; }
    }
}
