/*
 * Starts an ASP.NET Core web host that can also run as a Windows service, with background workers
 * running beside the controller API. Main first configures the builder: global business-layer
 * state, the hosted workers, request limits, JSON, compression and a Kestrel listener on the port
 * from ServerHostService.GetWebAPIPort. It then builds the app, wires a request-scoped
 * ServiceContext lookup, and adds a catch-all exception handler that turns every failure into a
 * JSON body with a status number and message. The order matters, because services can only be
 * added before Build and the HTTP context accessor can only be resolved after it.
 */
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.ResponseCompression;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Json;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.WinService;
using DALLALIN.RMS.WinService.Cores.Exceptions;
using DALLALIN.RMS.WinService.Tasks;


namespace App.Sync
{
    class Program
    {
        static async Task Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);

            var services = builder.Services;

            #region 添加服务依赖注入
            services.AddHttpContextAccessor();

            //用于恢复业务层面登录 基于http过滤和转发用途
            ServiceContext.Current.User = new LoginInfo { StaffId = 0, UserName = "本地服务" };
            
            //应用业务库的全局配置方法
            BusinessLogicBiz.SetAppGlobalFunc();

            // The host starts hosted services in the order they are registered here, so the
            // database connection check starts before the feature workers.
            services.AddHostedService<CheckDbConnectionTask>();
            // 功能服务
            services.AddHostedService<NoteUploadWorker>();
            services.AddHostedService<UploadBusinessDateTask>();
            services.AddHostedService<ScoreUploadWorker>();
            services.AddHostedService<ConsumptionSyncWorker>();
            services.AddHostedService<DataSyncWorker>();
            services.AddHostedService<BroadcastHostTask>();
            services.AddHostedService<DownloadDishImageTask>();
            services.AddHostedService<SyncDateTimeTask>();

            services.AddHostedService<MqttMessageTask>();
            services.AddHostedService<LocalPrintTask>();
            services.AddHostedService<TcpServerHostTask>();
            services.AddHostedService<DALLALIN.RMS.WinService.Tasks.ClearErrShopCartDataTask>();
            services.AddHostedService<SaleOutResetTask>();
            services.AddHostedService<ThirdTakeoutSyncTask>();
            services.AddHostedService<ThirdTakeoutScheduleTask>();
            services.AddHostedService<SystemTakeMeelTask>();
            services.AddHostedService<TakeNumberNotifyTask>();

            services.Configure<KestrelServerOptions>(options =>
            {
                //设置请求body的最大长度为200M
                options.Limits.MaxRequestBodySize = 209715200;
            });
            services.AddMvc()
                .AddNewtonsoftJson(options =>
                {
                    var json = options.SerializerSettings;
                    // Controller JSON uses the settings applied by
                    // DefaultJsonSetting.SetDefaultSetting in place of the ASP.NET defaults.
                    DefaultJsonSetting.SetDefaultSetting(json);
                });
            services.Configure<FormOptions>(options =>
            {
                // This matches the Kestrel body limit of 209715200 bytes (200 × 1024 × 1024), so a
                // large multipart upload is rejected neither by the server nor by form parsing; a
                // multipart body may carry at most 100 headers.
                options.MultipartBodyLengthLimit = 209715200;
                options.MultipartHeadersCountLimit = 100;
            });
            services.AddResponseCompression(options =>
            {
                // Brotli is added before Gzip, so a client that accepts both gets Brotli;
                // octet-stream is in the list, so binary responses are compressed too.
                options.Providers.Add<BrotliCompressionProvider>();
                options.Providers.Add<GzipCompressionProvider>();
                options.MimeTypes = ResponseCompressionDefaults.MimeTypes.Concat(new[]
           {
                 "text/html", "application/xml", "application/json", "application/javascript",
                  "text/css", "text/json", "text/plain", "text/xml",
                  "application/octet-stream"
           });
            });
            services.Configure<ApiBehaviorOptions>(options =>
            {
                // With the automatic filter off, a request that fails model binding or validation
                // is not rejected with 400 and still reaches the action, which must check
                // ModelState itself.
                options.SuppressModelStateInvalidFilter = true;
            });
            #endregion

            // The port is awaited before Kestrel is configured because ListenAnyIP needs a
            // concrete number, which it binds on every IPv4 and IPv6 address.
            var webApiPort = await ServerHostService.GetWebAPIPort();
            builder.WebHost.UseKestrel(options =>
            {
                // 监听所有IP和端口
                options.ListenAnyIP(webApiPort);
            });
            // Registers the code-page provider so that Encoding.GetEncoding can return code-page
            // encodings that .NET Core leaves out by default.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            services.AddControllers();

            // 添加Windows服务支持
            builder.Services.AddWindowsService(options =>
            {
                // 服务名称和描述
                options.ServiceName = "RMS-X服务";
            });

            LogUtil.SystemType = LogUtil.LogSystemType.WindowsService;
            TaskScheduler.UnobservedTaskException += (s, e) =>
            {
                //防止未观察的异常挂掉主线程
                e.SetObserved();
            };
            DefaultJsonSetting.InitJsonConvertSetting();
            if (ThreadPool.SetMinThreads(50, 50))
            {
                // This runs only when SetMinThreads succeeds; 50 parallel one-second sleeps keep
                // pool threads busy, so the pool creates them now and not later under load, at the
                // cost of about a second of startup.
                Parallel.For(0, 50, (x) => Thread.Sleep(1000));
            }

            var app = builder.Build();

            #region 获取请求上下文
            // The getter captures the resolved accessor and returns the object that a request
            // stored under "__ServiceContext__"; it yields null outside a request, or when that
            // item is missing or has another type.
            var httpContextAccessor = app.Services.GetRequiredService<IHttpContextAccessor>();
            ServiceContext.ExternalGetter = () =>
            {
                return httpContextAccessor.HttpContext?.Items["__ServiceContext__"] as ServiceContext;
            };
            #endregion
            #region 使用异常处理
            app.UseExceptionHandler(ar =>
            {
                ar.Run(async (context) =>
                {
                    // If the feature or its Error is missing, err is null, no type test matches,
                    // and the request takes the generic branch at the end.
                    var errorFeatures = context.Features.Get<IExceptionHandlerPathFeature>();
                    var err = errorFeatures?.Error;
                    var dic = new Dictionary<string, object?>();
                    // The first matching type wins: MessageException gives 1,
                    // AuthorizationException 2, AuthenticationException 3,
                    // NeedOpenHandoverException 4, and CheckLoginException 5; a timeout also gives
                    // 1, with a fixed text.
                    if (err is MessageException)
                    {
                        dic["status"] = 1;
                        dic["msg"] = err.Message;
                    }
                    else if (err is System.Security.Authentication.AuthenticationException)
                    {
                        dic["status"] = 3;
                        dic["msg"] = err.Message;
                    }
                    else if (err is NeedOpenHandoverException)
                    {
                        dic["status"] = 4;
                        dic["msg"] = err.Message;
                    }
                    else if (err is AuthorizationException)
                    {
                        dic["status"] = 2;
                        dic["msg"] = err.Message;
                    }
                    else if (err is CheckLoginException)
                    {
                        dic["status"] = 5;
                        dic["msg"] = err.Message;
                    }
                    else if (err is TimeoutException)
                    {
                        dic["status"] = 1;
                        dic["msg"] = "请求连接超时！";
                    }
                    else
                    {
                        // Only exceptions outside the known types are logged; the client receives
                        // a fixed text and not the exception message.
                        LogUtil.Error("发生未知错误", err);
                        dic["status"] = 1;
                        dic["msg"] = "非常抱歉，系统运行发生了错误！";
                    }
                    // Every error is sent as HTTP 200, so clients must read the status field in
                    // the body to tell a failure from a success.
                    context.Response.StatusCode = (int)System.Net.HttpStatusCode.OK;
                    context.Response.ContentType = "application/json";
                    var result = JsonConvert.SerializeObject(dic);
                    await context.Response.Body.WriteAsync(System.Text.Encoding.UTF8.GetBytes(result));
                });
            });
            #endregion

            // The exception handler was registered before this, so it wraps routing, compression
            // and the controllers and catches what they throw.
            app.UseRouting();
            app.UseHsts();
            app.UseCors("AllowAll");
            app.UseResponseCompression();
            app.MapControllers();
            // RunAsync completes only when the host stops, whether the stop comes from the Windows
            // service controller or from a console shutdown.
            await app.RunAsync();
        }
    }
}
