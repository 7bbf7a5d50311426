/*
 * Lets the user pick one image from disk or several, checks it against optional size and dimension
 * limits, stores it under a new file name and reports that name to the parent. At initialization
 * each instance takes one of ten request codes from a shared static queue and listens for
 * image-select messages on a channel named with that code; Dispose puts the code back and drops
 * the listener. The add button opens a Windows file dialog through MainApp, reads the chosen file,
 * and feeds it to the same handler the message channel uses. The handler validates the bytes,
 * saves them locally when ImagePosition is Local, and updates Image or Images through their change
 * callbacks.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using DALLALIN.RMS.Common.EventsManager;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Image;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.POS.Cores.Models;
using System.Collections.Concurrent;
using System.Drawing;
using Size = System.Drawing.Size;

namespace DALLALIN.RMS.POS.Components;

public class LocalImgSelectComp : Cores.BaseComponent, IDisposable
{
    /// <summary>
    /// Added as a valueless attribute on every element this component renders, including the raw
    /// markup of the delete icon.
    /// </summary>
    private const string CssScope = "b-tgdcxojmq4";

    /// <summary>
    /// 表示存储请求码的队列。
    /// </summary>
    private static ConcurrentQueue<int> queueRequestCode = new ConcurrentQueue<int>();

    /// <summary>
    /// The code this instance took from the shared queue; it stays 0 if the queue was empty, and 0
    /// fails IsRightRequestCode.
    /// </summary>
    private int requestCode;

    /// <summary>
    /// Runs once per process, so only ten codes, 20001 to 20010, exist, and an eleventh live
    /// instance fails in OnInitializedAsync until another instance is disposed.
    /// </summary>
    static LocalImgSelectComp()
    {
        //初始化事件请求Code队列
        for (int i = 20001; i <= 20010; i++)
        {
            queueRequestCode.Enqueue(i);
        }
    }

    /// <summary>
    /// Passed to each LocalImgComp as IsDownloadWhenNotExists.
    /// </summary>
    [Parameter]
    public bool IsSaveLocal { get; set; }

    [Parameter]
    public string ImgStyle { get; set; } = string.Empty;

    [Parameter]
    public string ImgClass { get; set; } = string.Empty;

    [Parameter]
    public ImagePosition ImagePosition { get; set; } = ImagePosition.Local;

    /// <summary>
    /// Chooses the mode: true uses the Images list and keeps the add button visible, false uses the
    /// single Image value.
    /// </summary>
    [Parameter]
    public bool IsMultiple { get; set; }

    [Parameter]
    public List<string> Images { get; set; } = new List<string>();

    [Parameter]
    public EventCallback<List<string>> ImagesChanged { get; set; }

    [Parameter]
    public string Image { get; set; } = string.Empty;

    [Parameter]
    public EventCallback<string> ImageChanged { get; set; }

    /// <summary>
    /// 图片最大宽度
    /// </summary>
    [Parameter]
    public int MaxWidth { get; set; }

    /// <summary>
    /// 图片最大高度
    /// </summary>
    [Parameter]
    public int MaxHeight { get; set; }

    /// <summary>
    /// 图片最大大小L （KB）
    /// </summary>
    [Parameter]
    public int MaxFileSize { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await Invoke(() =>
        {
            // When no code is left, TryDequeue sets requestCode to 0 and the message exception is
            // thrown.
            var ok = queueRequestCode.TryDequeue(out requestCode);
            ThrowMsgExIF(!ok, "图片选择器标记已用完");
            // The channel name carries the code, so each instance has its own channel, for example
            // SELECT_IMAGE_EVENT_20003.
            MsgEvent.RemoveListener($"{EventGlobalNames.SELECT_IMAGE_EVENT}_{requestCode}", OnReceiveData);
            MsgEvent.Receive($"{EventGlobalNames.SELECT_IMAGE_EVENT}_{requestCode}", OnReceiveData);

            return Task.CompletedTask;
        });


        await base.OnInitializedAsync();
    }

    /// <summary>
    /// 选择图片
    /// </summary>
    /// <exception cref="Exception"></exception>
    private async Task SelectImage()
    {
        await Invoke(async () =>
        {
            ThrowMsgExIF(!IsRightRequestCode(), "图片选择器标记已用完");
            // BeginInvoke is not awaited, so SelectImage returns before the dialog closes, and the
            // file is handled later on MainApp's side.
            WindowsHelper.ServiceProvider.GetRequiredService<MainApp>().BeginInvoke(async () =>
            {
                System.Windows.Forms.OpenFileDialog selectImgDialog = new();
                // Only one file is chosen per click, even when IsMultiple is true; several images
                // are added by clicking again.
                selectImgDialog.Multiselect = false;
                selectImgDialog.Title = "请选择图片";
                selectImgDialog.Filter = "图片(*.jpg,*.bmp,*.png)|*.jpg;*.bmp;*.png";

                if (selectImgDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (!selectImgDialog.FileName.IsNullOrEmpty())
                    {
                        // The whole file is read into a new MemoryStream, which starts at position
                        // 0, so OnReceiveData reads it from the beginning.
                        var MemoryStream = new MemoryStream(await File.ReadAllBytesAsync(selectImgDialog.FileName));

                        // The handler is called directly with a null sender, so a dialog pick and
                        // a received message go through the same validation and saving.
                        await OnReceiveData(null, new MsgEventArgs(EventGlobalNames.SELECT_IMAGE_EVENT)
                        {
                            Data = new SelectImageResult()
                            {
                                IsSuccess = true,
                                Uri = selectImgDialog.FileName,
                                Stream = MemoryStream
                            }
                        });
                    }
                }
            });

            await Task.CompletedTask;
        });
    }

    private async Task RemoveImage(string imageName)
    {
        // An empty name does nothing. In multiple mode List.Remove drops only the first matching
        // entry.
        if (!imageName.IsNullOrEmpty())
        {
            if (IsMultiple)
            {
                //只删除记录，不删除图片
                Images.Remove(imageName);
                // The same list instance is passed back to the parent after the change.
                await ImagesChanged.InvokeAsync(Images);
            }
            else
            {
                Image = string.Empty;
                await ImageChanged.InvokeAsync(Image);
            }
        }
    }

    private Task OnReceiveData(object? sender, MsgEventArgs e)
    {
        return InvokeAsync(() =>
        {
            return InvokeInLoading(async () =>
            {
                // The message data is expected to be a SelectImageResult. Any other type leaves
                // this null, and the dereference below then fails.
                var selectedImgResult = e.Data as SelectImageResult;

                if (selectedImgResult!.IsSuccess)
                {
                    var bytes = new byte[selectedImgResult.Stream.Length];
                    await selectedImgResult.Stream.ReadAsync(bytes, 0, (int)selectedImgResult.Stream.Length);

                    // MaxFileSize is in KB. With 200 the limit is 204800 bytes, and a file of
                    // exactly 204800 bytes is already rejected because the test is >=.
                    if (MaxFileSize > 0 && bytes.Length >= MaxFileSize * 1024)
                    {
                        throw MessageException.GetException("图片太大，请重新选择！");
                    }
                    // The image is decoded for its size only when a limit is set; each side is
                    // checked on its own, and 0 means no limit for that side.
                    if (MaxWidth > 0 || MaxHeight > 0)
                    {
                        Size size = await ImageUtil.GetImageSize(bytes);
                        ThrowMsgExIF((MaxWidth > 0 && size.Width > MaxWidth), "图片太大，请重新选择！");
                        ThrowMsgExIF((MaxHeight > 0 && size.Height > MaxHeight), "图片太大，请重新选择！");
                    }


                    // The stored name is always a new GUID with a .png ending, whatever format the
                    // chosen file had.
                    var imgName = Guid.NewGuid().ToString() + ".png";
                    // With another ImagePosition nothing is saved here, but the name is still
                    // reported to the parent.
                    if (ImagePosition == ImagePosition.Local)
                    {
                        await ImageUtil.SaveLocalImg(imgName, bytes, true);
                    }
                    
                    if (IsMultiple)
                    {
                        Images.Add(imgName);
                        await ImagesChanged.InvokeAsync(Images);
                    }
                    else
                    {
                        Image = imgName;
                        await ImageChanged.InvokeAsync(Image);
                    }
                }
                else
                {
                    ThrowMsgEx(selectedImgResult.ErrMsg);
                }

                StateHasChanged();
            }, "图片处理中...");
        });
    }
    /// <summary>
    /// Same range the static constructor fills, so it is true only when this instance holds a
    /// dequeued code.
    /// </summary>
    private bool IsRightRequestCode()
    {
        return requestCode >= 20001 && requestCode <= 20010;
    }

    public void Dispose()
    {
        // A code is returned only when one was taken, so an instance that failed initialization
        // does not add 0 to the queue.
        if (IsRightRequestCode())
        {
            queueRequestCode.Enqueue(requestCode);
            MsgEvent.RemoveListener($"{EventGlobalNames.SELECT_IMAGE_EVENT}_{requestCode}", OnReceiveData);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "local-image-container");
        builder.AddAttribute(2, CssScope);

        // Multiple mode shows every image followed by the add button; single mode shows either the
        // add button or the one image.
        if (IsMultiple)
        {
            foreach (var image in Images)
            {
                RenderImageItem(builder, 3, image);
            }
            RenderAddButton(builder, 4);
        }
        else if (Image.IsNullOrEmpty())
        {
            RenderAddButton(builder, 5);
        }
        else
        {
            RenderImageItem(builder, 6, Image);
        }

        builder.CloseElement();
    }

    private void RenderImageItem(RenderTreeBuilder builder, int sequence, string image)
    {
        // The region restarts sequence numbers at 0, so each image item can reuse the same numbers
        // inside its loop iteration.
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "image-item");
        builder.AddAttribute(2, CssScope);

        builder.OpenComponent<LocalImgComp>(3);
        builder.AddComponentParameter(4, "ImgStyle", ImgStyle);
        builder.AddComponentParameter(5, "ImgClass", ImgClass);
        builder.AddComponentParameter(6, "ImgSrc", image);
        builder.AddComponentParameter(7, "IsDownloadWhenNotExists", IsSaveLocal);
        builder.CloseComponent();

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "delete-btn");
        // The lambda captures this item's image name, so the delete button removes only its own
        // entry.
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveImage(image)));
        builder.AddAttribute(11, CssScope);
        builder.AddMarkupContent(12, $"<i class=\"fas fa-xmark\" {CssScope}></i>");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseRegion();
    }

    private void RenderAddButton(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<Button>(0);
        builder.AddComponentParameter(1, "class", "add-btn");
        builder.AddComponentParameter(2, "Color", BootstrapBlazor.Components.Color.Primary);
        builder.AddComponentParameter(3, "Text", "添加");
        // Clicking the button starts SelectImage, which opens the file dialog.
        builder.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SelectImage));
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
