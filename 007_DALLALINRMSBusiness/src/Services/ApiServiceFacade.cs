namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 接口服务入口：移动端（MPos App）接口的业务实现
    /// </summary>
    public static class ApiServiceFacade
    {
        /// <summary>
        /// 移动端接口服务
        /// </summary>
        public static MPosAppApiService MPosAppApiService { get; } = new MPosAppApiService();
    }
}
