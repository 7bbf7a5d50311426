/*
 * Runs a point-of-sale member lookup screen. The left side has a search box, an optional
 * card-reader button, an on-screen keypad and the result list; the right side shows the selected
 * card's details, three tabs and action buttons. A search passes a permission check, fills
 * MemberCards, picks one card, fetches its full detail into CurrentMemberCard, loads the
 * stored-wine total, then reports the key and card to the parent. Most actions open a dialog built
 * from CurrentMemberCard and refetch that card when the dialog reports a change. Rendering is
 * hand-written with RenderTreeBuilder and reads only the fields below.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ParamModel.Wine;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Member.Recharge;
using DALLALIN.RMS.POS.Pages.Wine;
using Microsoft.JSInterop;
using DALLALIN.RMS.Models.ViewModels.Wine;

namespace DALLALIN.RMS.POS.Pages.Member;

/// <summary>
/// All page state lives in the fields below. Handlers change those fields, and the EventCallbacks
/// created with this page as receiver cause a re-render afterwards, so BuildRenderTree can rely on
/// their current values. The permission check, the loading wrappers, AlertDialog and JSRuntime come
/// from BasePage and are used throughout.
/// </summary>
public class MemberSearchPage : BasePage
{
    /// <summary>
    /// Added as a valueless attribute after every OpenElement and embedded in every raw markup
    /// string, so that stylesheet rules scoped to this attribute match the page's elements. Any new
    /// element or markup string needs it as well, or the scoped styles will not apply to it.
    /// </summary>
    private const string ScopeId = "b-xziyv8l8xo";

    /// <summary>
    /// Set by the reference capture inside BuildRenderTree, so it is null until the first render
    /// has been applied. OnAfterRenderAsync checks it for null before use; OnBeforSendKey only runs
    /// from the keypad, which exists only after a render.
    /// </summary>
    private DallalinInput inputComp;

    /// <summary>
    /// Search results, replaced as a whole by each search. It is null before any search, and
    /// BuildRenderTree treats null and empty alike: the search hints and keypad are shown instead
    /// of a list.
    /// </summary>
    private List<CardVModel> MemberCards { get; set; }
    
    /// <summary>
    /// Both an input from the parent and working state. The input's ValueChanged writes every edit
    /// here, OnReadCardNo and GoMemberCardTypeSelect overwrite it, and OnSearchMember sends it as
    /// the keyword. A non-blank value at initialization triggers an immediate search.
    /// </summary>
    [Parameter]
    public string SearchMemberKey { get; set; }
    
    /// <summary>
    /// Supplied by the parent. GoMemberRechargeList awaits it directly with a query built from the
    /// current card's mobile, so the recharge tile relies on the parent setting it.
    /// </summary>
    [Parameter]
    public Func<QueryRechargePageListParamModel, Task> OnGoRecharge { get; set; }
    
    /// <summary>
    /// Called at the end of every OnSearchMember run that passes the permission check. It receives
    /// the searched key and CurrentMemberCard, which can be null, or still the card chosen before
    /// this search when nothing matched. A null delegate is skipped.
    /// </summary>
    [Parameter]
    public Func<string, CardDetailVModel, Task> OnEmitSearchMember { get; set; }
    
    /// <summary>
    /// Full detail of the selected card. While it is null the whole right-hand panel is replaced by
    /// the empty placeholder. While it is set, the action handlers read its CardId, MemberId or
    /// Mobile, or pass the object itself to a dialog, and several handlers replace it with a fresh
    /// fetch after a successful dialog.
    /// </summary>
    private CardDetailVModel CurrentMemberCard { get; set; }
    
    // Tab切换相关
    private enum Tab { Assets = 1, Consume = 2, Other = 3 }
    /// <summary>
    /// Selected tab, starting on Assets. Only OnChangeTab changes it, and nothing resets it when
    /// another card is selected or the page is reset. BuildRenderTree renders exactly one content
    /// block by comparing against it.
    /// </summary>
    private Tab CurrentTab { get; set; } = Tab.Assets;
    
    // 存酒数量
    private int WineOrderCount { get; set; } = 0;

    /// <summary>
    /// Searches before the first render when the parent passed a non-blank key, so the page can
    /// open directly on a member with the list and details filled. A blank key leaves the page on
    /// the search hints and the empty placeholder.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        if (!SearchMemberKey.IsNullOrWhiteSpace())
        {
            await OnSearchMember();
        }
        
        // Base initialization runs only after the optional search has finished, because the search
        // is awaited first.
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Selects the search text once, on the first render only, so the operator can overwrite a
    /// preloaded key by typing or scanning without clearing it first. Later renders skip this
    /// block, so selection is not forced again after each search.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            // 等待组件完全初始化
            await Task.Delay(100);
            // inputComp comes from the reference capture during rendering; if it is still null,
            // the selection is skipped rather than throwing.
            if (inputComp != null)
            {
                await inputComp.SelectAllTextAsync();
            }
        }
    }

    /// <summary>
    /// Handed to the on-screen keypad as its BeforSendKey callback. It asks the JavaScript function
    /// isTextFoucs whether a text field currently has focus and, if none does, focuses the search
    /// input so that keypad input goes to it. The keypad, and so this callback, exists only while
    /// no results are listed.
    /// </summary>
    private async Task OnBeforSendKey()
    {
        await this.Invoke(async () =>
        {
            // The function must be defined in the page's JavaScript and return a boolean;
            // JSRuntime throws if it cannot be called.
            var isFoucus = await JSRuntime.InvokeAsync<bool>("isTextFoucs");
            if (!isFoucus)
            {
                await inputComp.FocusAsync();
            }
        });
    }
    
    /// <summary>
    /// 读卡
    /// </summary>
    /// <returns></returns>
    private async Task OnReadCardNo()
    {
        // Wraps the device read and the follow-up search in a loading overlay showing the reading
        // message. There are three outcomes: a non-blank card number becomes the search key and
        // starts a search; a blank number with a non-blank errMsg shows that message; a blank
        // number with no message shows a fixed no-card-number error.
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
             // Only the returned key decides success. When the key is non-blank, any text in
             // errMsg is ignored.
             var key = ICCardDeviceHelper.Reader(out var errMsg);
             if (!key.IsNullOrWhiteSpace())
             {
                 // Writing the key here also refreshes the input text on the next render, because
                 // the input's Value parameter reads this field.
                 SearchMemberKey = key;
                 await OnSearchMember();
             }
             else if (!errMsg.IsNullOrWhiteSpace())
             {
                 await AlertDialog.ShowErrorMessage(errMsg);
             }
             else
             {
                 await AlertDialog.ShowErrorMessage("读卡错误,未读取到卡号");
             }
        }, "读卡中...");
    }

    /// <summary>
    /// 查询会员
    /// </summary>
    /// <returns></returns>
    private async Task OnSearchMember()
    {
        // Stops before any loading or API call when the operator lacks the search permission. In
        // that case MemberCards, CurrentMemberCard and the parent callback are all left untouched,
        // and the caller cannot tell from the return that nothing happened.
        if (!await RightVerifyPower(PosOperateType.SearchMemberCard))
        {
            return;
        }
        // The search, the detail fetch and the stored-wine query all run under this one overlay,
        // with SearchWineInfo adding its own loading timer inside it.
        await InvokeInLoading(async () =>
        {
            // Searches by keyword only, and the reply replaces MemberCards whole. A null reply
            // leaves MemberCards null, so the left panel falls back to the search hints exactly as
            // for an empty list.
            var memberCards = await new MemberApi().SearchMembers(new SearchMemberCardPageParam
            {
                SearchKeyWord = this.SearchMemberKey
            });
            this.MemberCards = memberCards;
            if (MemberCards?.Count > 0)
            {
                // Keeps the previous selection when it is still among the results, and otherwise
                // takes the first result. Example: previous CardId 7 with results 5 and 7 keeps 7;
                // with results 5 and 9 it switches to 5; with no previous card it takes 5.
                var memberCard = CurrentMemberCard != null ? MemberCards.FirstOrDefault(m => m.CardId == CurrentMemberCard.CardId) : null;
                if (memberCard == null)
                {
                    memberCard = MemberCards.FirstOrDefault();
                }
                
                // List items are CardVModel summaries, while the detail panel and dialogs need
                // CardDetailVModel, so the chosen card is fetched again by id. SearchWineInfo must
                // come after this assignment, because it reads MemberId from CurrentMemberCard.
                CurrentMemberCard = await new MemberApi().GetMemberCardById(memberCard.CardId);
                // 加载储酒信息
                await SearchWineInfo();
            }
            else
            {
                // On no match only the error is shown. CurrentMemberCard keeps the card chosen
                // before, so the right panel can still show it while the left panel shows the
                // search hints.
                await AlertDialog.ShowErrorMessage("找不到会员信息");
            }
            return true;
        });
        // Runs after the overlay has closed, whether or not anything matched. A null callback is
        // replaced by a completed task so the await never sees null.
        await (OnEmitSearchMember?.Invoke(SearchMemberKey, CurrentMemberCard) ?? Task.CompletedTask);
    }
    
    /// <summary>
    /// 重置
    /// </summary>
    /// <returns></returns>
    private async Task OnReset()
    {
        // An empty list brings back the search hints and keypad, and a null card shows the empty
        // placeholder on the right. CurrentTab and WineOrderCount keep their values.
        MemberCards = new List<CardVModel>();
        CurrentMemberCard = null;
        SearchMemberKey = string.Empty;
        // 重置
        await Task.CompletedTask;
    }
    
    /// <summary>
    /// Bound to the input's OnEnterAsync, so pressing Enter runs the same search, with the same
    /// permission check, as the search button.
    /// </summary>
    private async Task HandleKeyPress()
    {
        await OnSearchMember();
    }
    
    /// <summary>
    /// Selecting a result fetches that card's full detail and its stored-wine count, and does so
    /// without a permission check. The highlight in the list follows on its own, because
    /// BuildRenderTree compares each item's CardId with CurrentMemberCard.
    /// </summary>
    private async Task OnClickMember(CardVModel item)
    {
        await InvokeInLoading(async () =>
        {
            var memberCard = await new MemberApi().GetMemberCardById(item.CardId);
            CurrentMemberCard = memberCard;
            // The stored-wine count is reloaded for the clicked card.
            await SearchWineInfo();
            
            return true;
        });
    }
    
    /// <summary>
    /// Requires CurrentMemberCard to be set, because its MemberId is read for the query; callers
    /// reach it only after a card has been assigned. The count goes both into the page field and
    /// onto the card object. Example: a reply whose TotalCount is null stores 0 through
    /// GetValueOrDefault, while a null reply leaves both values as they were.
    /// </summary>
    private async Task SearchWineInfo()
    {
        // Only TotalCount is read from the result, so one row per page is enough. The count is
        // written whenever a result comes back, including zero.
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            // 查询用户存酒数量（使用数量参数而不是列表）
            // 使用Limit=1, PageSize=1来高效获取总数
            var orders = await new WineApi().QueryWineOrders(new QueryWineOrderPageListParamModel()
            {
                MemberId = CurrentMemberCard.MemberId,
                Limit = 1,
                PageSize = 1
            });
            if (orders != null)
            {
                WineOrderCount = orders.TotalCount.GetValueOrDefault();
                // Stored on the card because the stored-wine tile renders
                // CurrentMemberCard.WineOrderCount. When CurrentMemberCard is later replaced by a
                // fresh fetch, the tile shows the fetched object's own value until this method
                // runs again.
                CurrentMemberCard.WineOrderCount = WineOrderCount;
            }
        }, "加载中，请稍候...");
    }
    
    /// <summary>
    /// Clicking the tab that is already shown does nothing. Any other tab is stored, and the
    /// re-render that follows the event shows its content block.
    /// </summary>
    private async Task OnChangeTab(Tab tab)
    {
        if (CurrentTab == tab)
            return;
            
        CurrentTab = tab;
        await Task.CompletedTask;
    }

    /// <summary>
    /// 开卡
    /// </summary>
    /// <returns></returns>
    private async Task GoMemberCardTypeSelect()
    {
        // Opening a card needs its own permission; without it no dialog is shown.
        if (!await RightVerifyPower(PosOperateType.OpenMemberCard))
        {
            return;
        }
        
        // The card-type dialog receives no parameters from this page; the empty collection
        // expression becomes an empty dictionary.
        var option = new DialogCompOption
        {
            Title = "选择会员卡类型",
            Size = BootstrapBlazor.Components.Size.Large,
            ComponentParamters = [],
        };
        // The dialog returns a MemberOpenCardResponse. A null result or a blank Mobile is treated
        // as cancelled, and nothing further happens.
        var result = await AlertDialog.ShowDialog<MemberCreateCardTypeSelectDialog, DALLALIN.RMS.Models.ResponseModel.Member.MemberOpenCardResponse>(option);
        
        if (result != null && !result.Mobile.IsNullOrWhiteSpace())
        {
            // Searching by the new member's mobile lists that member's cards. The search goes
            // through OnSearchMember, so its permission check, its automatic selection and the
            // parent callback all apply here too.
            SearchMemberKey = result.Mobile;
            await OnSearchMember();
            
            // 如果开卡成功并且需要立即充值，则查找并充值
            if (MemberCards?.Count > 0)
            {
                // The new card is identified by card type, since the response carries CardTypeId,
                // and the first result of that type wins. Example: results of types 3 and 8 with
                // CardTypeId 8 select the type-8 card; with no type-8 result, nothing further
                // happens.
                var memberCard = MemberCards.FirstOrDefault(m => m.CardTypeId == result.CardTypeId);
                if (memberCard != null)
                {
                    await InvokeInLoading(async () =>
                    {
                        // Overrides the card that OnSearchMember chose, so that the detail panel
                        // and a following recharge dialog both work on the newly opened card.
                        CurrentMemberCard = await new MemberApi().GetMemberCardById(memberCard.CardId);
                    });
                    
                    // Recharge opens only when the open-card dialog asked for it and a card of the
                    // new type was found.
                    if (result.IsGoRecharge)
                    {
                        await GoMemberCardRecharge();
                    }
                }
            }
        }
    }

    /// <summary>
    /// 修改密码
    /// </summary>
    /// <returns></returns>
    private async Task OnClickUpdatePwd()
    {
        // Password change shares the update-member permission with editing and tag management.
        if (!await RightVerifyPower(PosOperateType.UpdateMemberCard))
        {
            return;
        }
        var option = new DialogCompOption
        {
            Title = "修改密码",
            Size = BootstrapBlazor.Components.Size.Large,
            ComponentParamters = new Dictionary<string, object>
            {
                {
                    nameof(MemberCardUpdatePwdDialog.CardInfo), CurrentMemberCard
                }
            }
        };
        // Nothing is refetched after this dialog; the page displays no password data.
        var result = await AlertDialog.ShowDialog<MemberCardUpdatePwdDialog, bool>(option);
    }
    
    /// <summary>
    /// 编辑会员
    /// </summary>
    /// <returns></returns>
    private async Task OnClickMemberUpdate()
    {
        // Uses the same update-member permission as the password change.
        if (!await RightVerifyPower(PosOperateType.UpdateMemberCard))
        {
            return;
        }
        // Only the card id is passed, whereas the password dialog receives the whole card object.
        var option = new DialogCompOption
        {
            Title = "编辑会员信息",
            Size = BootstrapBlazor.Components.Size.Large,
            ComponentParamters = new Dictionary<string, object>
            {
                { nameof(MemberCardUpdateDialog.CardId), CurrentMemberCard.CardId }
            }
        };
        var result = await AlertDialog.ShowDialog<MemberCardUpdateDialog, bool>(option);
        // A true result reruns the whole search with the current key, so edited values show in
        // both the list and the details, and the same card stays selected if it is still found. If
        // the edit changed the field the key matched, the search may find nothing, and the
        // previously shown card stays on the right.
        if (result)
        {
            await OnSearchMember();
        }
    }

    /// <summary>
    /// 余额明细
    /// </summary>
    /// <returns></returns>
    private async Task GoBalanceFlow()
    {
        // The balance, score, coupon, gift-card and consume history dialogs all open full screen
        // with the m-bs-fullscreen-modal class and take a single id. Balance and score are keyed
        // by CardId, and coupons, gift cards and consumption by MemberId.
        var option = new DialogCompOption
        {
            Title = "余额",
            Size = BootstrapBlazor.Components.Size.ExtraExtraLarge,
            FullScreen = true,
            ModalClass = "m-bs-fullscreen-modal",
            ComponentParamters = new Dictionary<string, object>
            {
                {
                    nameof(MemberCardBalanceFlowDialog.CardId), CurrentMemberCard.CardId
                },
            }
        };
        var result = await AlertDialog.ShowDialog<MemberCardBalanceFlowDialog, bool>(option);
    }

    /// <summary>
    /// 积分明细
    /// </summary>
    /// <returns></returns>
    private async Task GoScoreFlow()
    {
        // Same shape as the balance dialog and keyed by CardId. Closing it refetches nothing, so
        // the score on the page stays as last fetched.
        var option = new DialogCompOption
        {
            Title = "积分",
            Size = BootstrapBlazor.Components.Size.ExtraExtraLarge,
            FullScreen = true,
            ModalClass = "m-bs-fullscreen-modal",
            
            ComponentParamters = new Dictionary<string, object>
            {
                {
                    nameof(MemberCardScoreFlowDialog.CardId), CurrentMemberCard.CardId
                },
            }
        };
        var result = await AlertDialog.ShowDialog<MemberCardScoreFlowDialog, bool>(option);
    }
    
    /// <summary>
    /// 优惠券列表
    /// </summary>
    /// <returns></returns>
    private async Task GoCouponList()
    {
        // Coupons are passed the member id rather than the card id, unlike the balance and score
        // dialogs.
        var option = new DialogCompOption
        {
            Title = "优惠券列表",
            Size = BootstrapBlazor.Components.Size.ExtraExtraLarge,
            FullScreen = true,
            ModalClass = "m-bs-fullscreen-modal",
            
            ComponentParamters = new Dictionary<string, object>
            {
                {
                    nameof(MemberCouponListDialog.MemberId), CurrentMemberCard.MemberId
                },
            }
        };
        var result = await AlertDialog.ShowDialog<MemberCouponListDialog, bool>(option);
    }

    /// <summary>
    /// 礼品卡列表
    /// </summary>
    /// <returns></returns>
    private async Task GoGiftCardList()
    {
        // Also keyed by MemberId; the dialog title calls it the member's gift card list.
        var option = new DialogCompOption
        {
            Title = "会员礼品卡列表",
            Size = BootstrapBlazor.Components.Size.ExtraExtraLarge,
            FullScreen = true,
            ModalClass = "m-bs-fullscreen-modal",
            ComponentParamters = new Dictionary<string, object>
            {
                {
                    nameof(MemberGiftCardListDialog.MemberId), CurrentMemberCard.MemberId
                },
            }
        };
        var result = await AlertDialog.ShowDialog<MemberGiftCardListDialog, bool>(option);
    }

    /// <summary>
    /// 权益卡列表
    /// </summary>
    /// <returns></returns>
    private async Task GoEquitiesCardList()
    {
        // Opens at the regular large size instead of full screen and passes the card id. No
        // refetch follows.
        var option = new DialogCompOption
        {
            Title = "权益卡列表",
            Size = BootstrapBlazor.Components.Size.Large,
            ComponentParamters = new Dictionary<string, object>
            {
                {
                    nameof(EquitiesCard.MemberEquitiesCardListDialog.CardId), CurrentMemberCard.CardId
                },
            }
        };
        var result = await AlertDialog.ShowDialog<EquitiesCard.MemberEquitiesCardListDialog, bool>(option);
    }

    /// <summary>
    /// 开票记录
    /// </summary>
    /// <returns></returns>
    private async Task GoRechargeInvoiceRecord()
    {
        // Invoice records need their own permission, checked before the dialog opens. Like the
        // other history views, closing it refreshes nothing.
        if (!await RightVerifyPower(PosOperateType.RechargeInvoiceRecord))
        {
            return;
        }
        var option = new DialogCompOption
        {
            Title = "储值开票记录",
            Size = BootstrapBlazor.Components.Size.Large,
            FullScreen = true,
            ModalClass = "m-bs-fullscreen-modal",
            ComponentParamters = new Dictionary<string, object>
            {
                {
                    nameof(MemberRechargeInvoiceRecordDialog.CardId), CurrentMemberCard.CardId
                },
            }
        };
        var result = await AlertDialog.ShowDialog<MemberRechargeInvoiceRecordDialog, bool>(option);
    }
    
    /// <summary>
    /// 储值调整
    /// </summary>
    /// <returns></returns>
    private async Task GoMemberCardBalanceChange()
    {
        // The dialog receives the whole card object rather than just the id, and a true result
        // means the balance was changed.
        var option = new DialogCompOption
        {
            Title = "储值调整",
            Size = BootstrapBlazor.Components.Size.Large,
            ComponentParamters = new Dictionary<string, object>
            {
                {
                    nameof(MemberCardBalanceChangeDialog.CardInfo), this.CurrentMemberCard
                }
            }
        };
        var result = await AlertDialog.ShowDialog<MemberCardBalanceChangeDialog, bool>(option);
        if (result)
        {
            await InvokeInLoading(async () =>
            {
                // Refetching by the same card id replaces the object, so the balance, principal
                // and gift amounts shown next all come from the server again.
                this.CurrentMemberCard = await new MemberApi().GetMemberCardById(CurrentMemberCard.CardId);
            });
        }
    }
    
    /// <summary>
    /// 积分调整
    /// </summary>
    /// <returns></returns>
    private async Task GoMemberCardScoreChange()
    {
        // Unlike the balance dialog, this one receives only the card id. A true result triggers
        // the same refetch.
        var option = new DialogCompOption
        {
            Title = "积分调整",
            Size = BootstrapBlazor.Components.Size.Large,
            ComponentParamters = new Dictionary<string, object>
            {
                {
                    nameof(MemberCardScoreChangeDialog.CardId), this.CurrentMemberCard.CardId
                }
            }
        };
        var result = await AlertDialog.ShowDialog<MemberCardScoreChangeDialog, bool>(option);
        if (result)
        {
            await InvokeInLoading(async () =>
            {
                this.CurrentMemberCard = await new MemberApi().GetMemberCardById(CurrentMemberCard.CardId);
            });
        }
    }
    
    /// <summary>
    /// 发优惠券
    /// </summary>
    /// <returns></returns>
    private async Task GoPushCoupon()
    {
        // Coupon push reports success as DialogResult.Yes. Any other result, including simply
        // closing the dialog, leaves the card as it was.
        var option = new DialogCompOption
        {
            Title = "发放优惠券",
            Size = BootstrapBlazor.Components.Size.Large,
            ComponentParamters = new Dictionary<string, object>
            {
                {
                    nameof(MemberPushCouponDialog.CurrentMemberCard), this.CurrentMemberCard
                }
            }
        };
        var result = await AlertDialog.ShowDialog<MemberPushCouponDialog, BootstrapBlazor.Components.DialogResult>(option);
        if (result == BootstrapBlazor.Components.DialogResult.Yes)
        {
            await InvokeInLoading(async () =>
            {
                // The refetched card carries the coupon count shown on the assets tab.
                this.CurrentMemberCard = await new MemberApi().GetMemberCardById(CurrentMemberCard.CardId);
            });
        }
    }
    
    /// <summary>
    /// 购买权益卡
    /// </summary>
    /// <returns></returns>
    private async Task GoBuyEquitiesCard()
    {
        // Follows the same pattern as coupon push: the card object goes in, and Yes brings a
        // refetch that updates the equity card count on the assets tab.
        var option = new DialogCompOption
        {
            Title = "购买权益卡",
            Size = BootstrapBlazor.Components.Size.Large,
            ComponentParamters = new Dictionary<string, object>
            {
                {
                    nameof(EquitiesCard.MemberBuyEquitiesCardDialog.CurrentMemberCard), this.CurrentMemberCard
                }
            }
        };
        var result = await AlertDialog.ShowDialog<EquitiesCard.MemberBuyEquitiesCardDialog, BootstrapBlazor.Components.DialogResult>(option);
        if (result == BootstrapBlazor.Components.DialogResult.Yes)
        {
            await InvokeInLoading(async () =>
            {
                this.CurrentMemberCard = await new MemberApi().GetMemberCardById(CurrentMemberCard.CardId);
            });
        }
    }
    
    /// <summary>
    /// 会员消费明细
    /// </summary>
    /// <returns></returns>
    private async Task GoMemberConsumeList()
    {
        // Keyed by MemberId and opened full screen. Awaiting the result only makes the handler
        // finish when the dialog closes; nothing is refetched.
        var option = new DialogCompOption
        {
            Title = "会员消费明细",
            Size = BootstrapBlazor.Components.Size.ExtraExtraLarge,
            FullScreen = true,
            ModalClass = "m-bs-fullscreen-modal",
            ComponentParamters = new Dictionary<string, object>
            {
                {
                    nameof(MemberConsumeListDialog.MemberId), CurrentMemberCard.MemberId
                },
            }
        };
        var result = await AlertDialog.ShowDialog<MemberConsumeListDialog, BootstrapBlazor.Components.DialogResult>(option);
    }
    
    /// <summary>
    /// 充值明细
    /// </summary>
    /// <returns></returns>
    private async Task GoMemberRechargeList()
    {
        // Recharge history is shown by the parent rather than a dialog, and the query filters by
        // the card's mobile rather than its card id.
        var query = new QueryRechargePageListParamModel
        {
            Mobile = this.CurrentMemberCard.Mobile,
        };
        
        // Awaited directly, so the parent must supply OnGoRecharge for the recharge tile and this
        // path to work.
        await OnGoRecharge(query);
    }
    /// <summary>
    /// 购买券包
    /// </summary>
    /// <returns></returns>
    private async Task GoMemberBuyCouponPackage()
    {
        // Coupon package purchase follows the coupon-push pattern: the whole card goes in, and Yes
        // brings a refetch.
        var option = new DialogCompOption
        {
            Title = "购买优惠券券包",
            Size = BootstrapBlazor.Components.Size.Large,
            ComponentParamters = new Dictionary<string, object>
            {
                {
                    nameof(CouponPackage.MemberBuyCouponPackageDialog.CurrentMemberCard), this.CurrentMemberCard
                }
            }
        };
        var result = await AlertDialog.ShowDialog<CouponPackage.MemberBuyCouponPackageDialog, BootstrapBlazor.Components.DialogResult>(option);
        if (result == BootstrapBlazor.Components.DialogResult.Yes)
        {
            await InvokeInLoading(async () =>
            {
                this.CurrentMemberCard = await new MemberApi().GetMemberCardById(CurrentMemberCard.CardId);
            });
        }
    }
    /// <summary>
    /// 充值
    /// </summary>
    /// <returns></returns>
    private async Task GoMemberCardRecharge()
    {
        // The dialog result is a MemberRechargeDialogResult. Only a non-null result with IsSuccess
        // refetches the card, so cancelling leaves the shown balance unchanged.
        // GoMemberCardTypeSelect also calls this right after a card has been opened.
        var option = new DialogCompOption
        {
            Title = "充值",
            Size = BootstrapBlazor.Components.Size.Large,
            ComponentParamters = new Dictionary<string, object>
            {
                {
                    nameof(MemberRechargeDialog.CurrentMemberCard), this.CurrentMemberCard
                }
            }
        };
        var result = await AlertDialog.ShowDialog<MemberRechargeDialog, MemberRechargeDialogResult>(option);
        if (result != null && result.IsSuccess)
        {
            await InvokeInLoading(async () =>
            {
                this.CurrentMemberCard = await new MemberApi().GetMemberCardById(CurrentMemberCard.CardId);
            });
        }
    }

    /// <summary>
    /// 存酒列表
    /// </summary>
    /// <returns></returns>
    private async Task GoWineOrderList()
    {
        // This dialog is configured with string keys instead of nameof, so CustomerPhone and
        // ActiveTab must match WineIndexDialog's parameter names exactly, or the values are not
        // delivered.
        var option = new DialogCompOption
        {
            Title = "",
            FullScreen = true,
            Size = BootstrapBlazor.Components.Size.ExtraExtraLarge,
            ModalClass = "m-bs-fullscreen-modal",
            ComponentParamters = new Dictionary<string, object>
            {
                // 手机号（务必传）
                ["CustomerPhone"] = this.CurrentMemberCard.Mobile,

                // 打开后定位的 Tab
                ["ActiveTab"] = "takeout",
            }
        };
        var result = await AlertDialog.ShowDialog<WineIndexDialog, BootstrapBlazor.Components.DialogResult>(option);
        // 关闭后重新加载储酒信息
        await SearchWineInfo();
    }

    /// <summary>
    /// 管理标签
    /// </summary>
    /// <returns></returns>
    private async Task OnManageTags()
    {
        // Tag management uses the update-member permission, and its title appends the member's
        // name.
        if (!await RightVerifyPower(PosOperateType.UpdateMemberCard))
        {
            return;
        }
        var option = new DialogCompOption
        {
            Title = "管理标签 - " + CurrentMemberCard.MemberName,
            Size = BootstrapBlazor.Components.Size.Medium,
            ComponentParamters = new Dictionary<string, object>
            {
                { nameof(MemberTagManageDialog.MemberId), CurrentMemberCard.MemberId },
                { nameof(MemberTagManageDialog.CardId), CurrentMemberCard.CardId }
            }
        };
        var result = await AlertDialog.ShowDialog<MemberTagManageDialog, BootstrapBlazor.Components.DialogResult>(option);
        // A Yes result refetches the card directly, outside the loading wrapper the other handlers
        // use. The tag list then renders from the refreshed Tags.
        if (result == BootstrapBlazor.Components.DialogResult.Yes)
        {
            // 重新加载会员信息
            CurrentMemberCard = await new MemberApi().GetMemberCardById(CurrentMemberCard.CardId);
        }
    }

    /// <summary>
    /// Maps the Value string of a selected item to a handler. Values other than these three do
    /// nothing, so the strings must match exactly the values of the items this handler is given.
    /// </summary>
    private async Task GoPath(SelectedItem e)
    {
        switch (e.Value)
        {
            case "MemberRechargeList": //充值明细
                await GoMemberRechargeList();
                break;
            case "MemberConsumeList": //会员消费列表
                await GoMemberConsumeList();
                break;
            case "MemberBuyCouponPackage":
                await GoMemberBuyCouponPackage();
                break;
        }
    }

    /// <summary>
    /// Hand-built render tree with fixed sequence numbers. Blazor diffs output by these numbers, so
    /// each call site keeps its own constant, and a new element needs a new, unused literal rather
    /// than a reused or computed one. Numbers inside the result and tag loops repeat on each pass,
    /// which is allowed because they mark the same source position.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "member-search");
        builder.AddAttribute(2, "data-flag", "MemberSearchPage");
        // Valueless scope attribute; the same call follows every OpenElement in this method.
        builder.AddAttribute(3, ScopeId);

        // 左侧：搜索区域
        builder.OpenElement(4, "section");
        builder.AddAttribute(5, "class", "member-search__left search-left");
        builder.AddAttribute(6, ScopeId);
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "search-left__body");
        builder.AddAttribute(9, ScopeId);
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "search-control-container");
        builder.AddAttribute(12, ScopeId);
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "search-control-container__content");
        builder.AddAttribute(15, ScopeId);
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "search-control");
        builder.AddAttribute(18, ScopeId);
        // AddMarkupContent inserts raw HTML without encoding, so in this method it only ever
        // receives fixed text plus ScopeId. Member data always goes through AddContent, which
        // encodes it.
        builder.AddMarkupContent(19, $"<div class=\"search-control__prefix\" {ScopeId}><i class=\"iconfont icon-search\" {ScopeId}></i></div> ");
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "search-control__content");
        builder.AddAttribute(22, ScopeId);
        // Two-way binding done by hand: Value is pushed from SearchMemberKey on every render and
        // ValueChanged writes edits back, so the field holds what the operator typed. MaxLength
        // limits input to 30 characters.
        builder.OpenComponent<DallalinInput>(23);
        builder.AddComponentParameter(24, "Class", "search-control__dallalin-input");
        builder.AddComponentParameter(25, "PlaceHolder", "手机号码后4位/手机号码/姓名/扫码");
        builder.AddComponentParameter(26, "OnEnterAsync", EventCallback.Factory.Create(this, HandleKeyPress));
        builder.AddComponentParameter(27, "ShowClear", true);
        builder.AddComponentParameter(28, "MaxLength", 30);
        builder.AddComponentParameter(29, "Value", SearchMemberKey);
        builder.AddComponentParameter(30, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SearchMemberKey = value));
        // Stores the component instance so that OnAfterRenderAsync and OnBeforSendKey can select
        // text in it or focus it.
        builder.AddComponentReferenceCapture(31, component => inputComp = (DallalinInput)component);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(32, " ");
        builder.OpenElement(33, "button");
        builder.AddAttribute(34, "class", "search-control__btn");
        // The search button and Enter in the input both reach OnSearchMember, so the permission
        // check applies to either.
        builder.AddAttribute(35, "onclick", EventCallback.Factory.Create(this, OnSearchMember));
        builder.AddAttribute(36, ScopeId);
        builder.AddMarkupContent(37, "查询");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        // The card-reader button is rendered only while the helper reports that an entry card
        // reader device is in use.
        if (ICCardDeviceHelper.UsedEntryCardReaderDevice)
        {
            builder.OpenElement(38, "button");
            builder.AddAttribute(39, "class", "search-control-container__btn");
            builder.AddAttribute(40, "onclick", EventCallback.Factory.Create(this, OnReadCardNo));
            builder.AddAttribute(41, ScopeId);
            builder.AddMarkupContent(42, "读卡");
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(43, " ");

        builder.OpenElement(44, "div");
        builder.AddAttribute(45, "class", "search-card");
        builder.AddAttribute(46, ScopeId);
        // Null or empty results show the search hints with the on-screen keypad. Any result
        // replaces them with the clickable list, so the keypad disappears as soon as something is
        // found.
        if (MemberCards.IsNullOrEmpty())
        {
            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "search-methods");
            builder.AddAttribute(49, ScopeId);
            builder.AddMarkupContent(50, $"<div class=\"search-methods__title\" {ScopeId}>可通过扫码 / 输入会员信息 / 刷卡查询</div> ");
            builder.OpenComponent<NumberKeyboardCompForSystem>(51);
            builder.AddComponentParameter(52, "Class", "search-methods__keyboard");
            builder.AddComponentParameter(53, "BeforSendKey", new Func<Task>(OnBeforSendKey));
            builder.CloseComponent();
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "search-results");
            builder.AddAttribute(56, ScopeId);
            builder.AddMarkupContent(57, $"<div class=\"search-results__title\" {ScopeId}>搜索结果：</div> ");
            builder.OpenElement(58, "ul");
            builder.AddAttribute(59, "class", "search-results__list");
            builder.AddAttribute(60, ScopeId);
            // Each item's click lambda captures its own item, since a C# foreach variable is fresh
            // on each pass.
            foreach (var item in MemberCards)
            {
                builder.OpenElement(61, "li");
                builder.AddAttribute(62, "class", "search-results__item");
                builder.AddAttribute(63, ScopeId);
                builder.OpenElement(64, "div");
                // Highlights the item whose CardId equals the selected card's. With no selected
                // card the comparison is against null, so no item is highlighted.
                builder.AddAttribute(65, "class", "member-card " + (CurrentMemberCard?.CardId == item.CardId ? "selected" : ""));
                builder.AddAttribute(66, "onclick", EventCallback.Factory.Create(this, () => OnClickMember(item)));
                builder.AddAttribute(67, ScopeId);
                builder.OpenElement(68, "div");
                builder.AddAttribute(69, "class", "member-card__basic");
                builder.AddAttribute(70, ScopeId);
                builder.OpenElement(71, "div");
                builder.AddAttribute(72, "class", "member-card__name");
                builder.AddAttribute(73, ScopeId);
                builder.AddContent(74, item.MemberName);
                builder.CloseElement();
                builder.AddMarkupContent(75, " ");
                builder.OpenElement(76, "div");
                builder.AddAttribute(77, "class", "member-card__level");
                builder.AddAttribute(78, ScopeId);
                builder.AddContent(79, item.LevelName);
                builder.CloseElement();
                builder.AddMarkupContent(80, " ");
                builder.OpenElement(81, "div");
                builder.AddAttribute(82, "class", "member-card__type");
                builder.AddAttribute(83, ScopeId);
                builder.AddContent(84, item.CardTypeName);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(85, " ");
                builder.OpenElement(86, "div");
                builder.AddAttribute(87, "class", "member-card__details");
                builder.AddAttribute(88, ScopeId);
                builder.OpenElement(89, "div");
                builder.AddAttribute(90, "class", "member-card__field");
                builder.AddAttribute(91, ScopeId);
                builder.AddMarkupContent(92, $"<i class=\"iconfont icon-people\" {ScopeId}></i> ");
                builder.OpenElement(93, "span");
                builder.AddAttribute(94, ScopeId);
                builder.AddContent(95, item.SexStr);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(96, " ");
                builder.OpenElement(97, "div");
                builder.AddAttribute(98, "class", "member-card__field");
                builder.AddAttribute(99, ScopeId);
                builder.AddMarkupContent(100, $"<i class=\"iconfont icon-phone\" {ScopeId}></i> ");
                builder.OpenElement(101, "span");
                builder.AddAttribute(102, ScopeId);
                builder.AddContent(103, item.Mobile);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(104, " ");
                builder.OpenElement(105, "div");
                builder.AddAttribute(106, "class", "member-card__field");
                builder.AddAttribute(107, ScopeId);
                builder.AddMarkupContent(108, $"<label {ScopeId}>卡号：</label> ");
                builder.OpenElement(109, "span");
                builder.AddAttribute(110, ScopeId);
                builder.AddContent(111, item.CardFaceNo);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(112, " ");

        builder.OpenElement(113, "div");
        builder.AddAttribute(114, "class", "search-left__footer");
        builder.AddAttribute(115, ScopeId);
        builder.OpenElement(116, "button");
        builder.AddAttribute(117, "class", "m-btn m-btn--primary-gradient m-btn--lg search-left__footer-btn");
        // The add-member button sits outside the result branches, so it is shown whether or not a
        // search has run.
        builder.AddAttribute(118, "onclick", EventCallback.Factory.Create(this, GoMemberCardTypeSelect));
        builder.AddAttribute(119, ScopeId);
        builder.AddMarkupContent(120, "添加会员");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(121, " ");

        // 右侧：会员详情
        builder.OpenElement(122, "section");
        builder.AddAttribute(123, "class", "member-search__right");
        builder.AddAttribute(124, ScopeId);
        // The right panel depends only on CurrentMemberCard being set, not on the list. After an
        // empty search it still shows the last selected card.
        if (CurrentMemberCard != null)
        {
            builder.OpenElement(125, "div");
            builder.AddAttribute(126, "class", "member-details");
            builder.AddAttribute(127, ScopeId);
            builder.OpenElement(128, "div");
            builder.AddAttribute(129, "class", "member-info");
            builder.AddAttribute(130, ScopeId);
            builder.AddMarkupContent(131, $"<div class=\"member-info__avatar\" {ScopeId}><img class=\"member-info__avatar-img\" src=\"/images/member/member_avatar.png\" {ScopeId}></div> ");
            builder.OpenElement(132, "div");
            builder.AddAttribute(133, "class", "member-info__content");
            builder.AddAttribute(134, ScopeId);
            builder.OpenElement(135, "div");
            builder.AddAttribute(136, "class", "basic-info");
            builder.AddAttribute(137, ScopeId);
            builder.OpenElement(138, "div");
            builder.AddAttribute(139, "class", "basic-info__wrap");
            builder.AddAttribute(140, ScopeId);
            builder.OpenElement(141, "div");
            builder.AddAttribute(142, "class", "basic-info__name");
            builder.AddAttribute(143, ScopeId);
            builder.AddContent(144, CurrentMemberCard.MemberName);
            builder.CloseElement();
            builder.AddMarkupContent(145, " ");
            builder.OpenElement(146, "div");
            builder.AddAttribute(147, "class", "basic-info__tag");
            builder.AddAttribute(148, ScopeId);
            builder.AddContent(149, CurrentMemberCard.LevelName);
            builder.CloseElement();
            builder.AddMarkupContent(150, " ");
            builder.OpenElement(151, "div");
            builder.AddAttribute(152, "class", "basic-info__tag");
            builder.AddAttribute(153, ScopeId);
            builder.AddContent(154, CurrentMemberCard.CardTypeName);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(155, " ");

            builder.OpenElement(156, "div");
            builder.AddAttribute(157, "class", "actions");
            builder.AddAttribute(158, ScopeId);
            builder.OpenElement(159, "button");
            builder.AddAttribute(160, "class", "actions__btn");
            builder.AddAttribute(161, "onclick", EventCallback.Factory.Create(this, OnClickUpdatePwd));
            builder.AddAttribute(162, ScopeId);
            builder.AddMarkupContent(163, "修改消费密码");
            builder.CloseElement();
            builder.AddMarkupContent(164, " ");
            builder.OpenElement(165, "button");
            builder.AddAttribute(166, "class", "actions__btn");
            builder.AddAttribute(167, "onclick", EventCallback.Factory.Create(this, OnClickMemberUpdate));
            builder.AddAttribute(168, ScopeId);
            builder.AddMarkupContent(169, "编辑");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(170, " ");

            builder.OpenElement(171, "div");
            builder.AddAttribute(172, "class", "detail-info");
            builder.AddAttribute(173, ScopeId);
            builder.OpenElement(174, "div");
            builder.AddAttribute(175, "class", "detail-info__row");
            builder.AddAttribute(176, ScopeId);
            builder.OpenElement(177, "div");
            builder.AddAttribute(178, "class", "detail-info__field");
            builder.AddAttribute(179, ScopeId);
            builder.AddMarkupContent(180, $"<label {ScopeId}>性别：</label> ");
            builder.OpenElement(181, "span");
            builder.AddAttribute(182, ScopeId);
            builder.AddContent(183, CurrentMemberCard.SexStr);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(184, " ");
            builder.OpenElement(185, "div");
            builder.AddAttribute(186, "class", "detail-info__field");
            builder.AddAttribute(187, ScopeId);
            builder.AddMarkupContent(188, $"<label {ScopeId}>生日：</label> ");
            builder.OpenElement(189, "span");
            builder.AddAttribute(190, ScopeId);
            // Birthday is shown through the ToDateString extension.
            builder.AddContent(191, CurrentMemberCard.Birthday.ToDateString());
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(192, " ");
            builder.OpenElement(193, "div");
            builder.AddAttribute(194, "class", "detail-info__row");
            builder.AddAttribute(195, ScopeId);
            builder.OpenElement(196, "div");
            builder.AddAttribute(197, "class", "detail-info__field");
            builder.AddAttribute(198, ScopeId);
            builder.AddMarkupContent(199, $"<label {ScopeId}>累积积分：</label> ");
            builder.OpenElement(200, "span");
            builder.AddAttribute(201, ScopeId);
            builder.AddContent(202, CurrentMemberCard.TotalScore);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(203, " ");
            builder.OpenElement(204, "div");
            builder.AddAttribute(205, "class", "detail-info__field");
            builder.AddAttribute(206, ScopeId);
            builder.AddMarkupContent(207, $"<label {ScopeId}>本金：</label> ");
            builder.OpenElement(208, "span");
            builder.AddAttribute(209, ScopeId);
            builder.AddContent(210, CurrentMemberCard.Money);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(211, " ");
            builder.OpenElement(212, "div");
            builder.AddAttribute(213, "class", "detail-info__field");
            builder.AddAttribute(214, ScopeId);
            builder.AddMarkupContent(215, $"<label {ScopeId}>赠送：</label> ");
            builder.OpenElement(216, "span");
            builder.AddAttribute(217, ScopeId);
            builder.AddContent(218, CurrentMemberCard.PresentMoney);
            builder.CloseElement();
            builder.CloseElement();
            // Growth value appears only for cards whose IsGrowthValue is set.
            if (CurrentMemberCard.IsGrowthValue)
            {
                builder.OpenElement(219, "div");
                builder.AddAttribute(220, "class", "detail-info__field");
                builder.AddAttribute(221, ScopeId);
                builder.AddMarkupContent(222, $"<label {ScopeId}>成长值：</label> ");
                builder.OpenElement(223, "span");
                builder.AddAttribute(224, ScopeId);
                builder.AddContent(225, CurrentMemberCard.GrowthValue);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(226, " ");

            builder.OpenElement(227, "div");
            builder.AddAttribute(228, "class", "main-info");
            builder.AddAttribute(229, ScopeId);
            builder.OpenElement(230, "div");
            builder.AddAttribute(231, "class", "main-info__field");
            builder.AddAttribute(232, ScopeId);
            builder.AddMarkupContent(233, $"<div class=\"main-info__label\" {ScopeId}>手机号码：</div> ");
            builder.OpenElement(234, "div");
            builder.AddAttribute(235, "class", "main-info__content");
            builder.AddAttribute(236, ScopeId);
            builder.OpenElement(237, "div");
            builder.AddAttribute(238, "class", "main-info__mobile");
            builder.AddAttribute(239, ScopeId);
            builder.OpenElement(240, "span");
            builder.AddAttribute(241, ScopeId);
            // Shows either the full mobile or the masked EncodeMobile depending on ShowFullMobile.
            // The icon below flips that flag directly on the card object, and the event receiver
            // causes the re-render.
            builder.AddContent(242, CurrentMemberCard.ShowFullMobile ? CurrentMemberCard.Mobile : CurrentMemberCard.EncodeMobile);
            builder.CloseElement();
            builder.AddMarkupContent(243, " ");
            builder.OpenElement(244, "i");
            builder.AddAttribute(245, "class", "iconfont " + (CurrentMemberCard.ShowFullMobile ? "icon-hide" : "icon-show"));
            builder.AddAttribute(246, "onclick", EventCallback.Factory.Create(this, () => CurrentMemberCard.ShowFullMobile = !CurrentMemberCard.ShowFullMobile));
            builder.AddAttribute(247, ScopeId);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(248, " ");
            builder.OpenElement(249, "div");
            builder.AddAttribute(250, "class", "main-info__field");
            builder.AddAttribute(251, ScopeId);
            builder.AddMarkupContent(252, $"<div class=\"main-info__label\" {ScopeId}>会员卡号：</div> ");
            builder.OpenElement(253, "div");
            builder.AddAttribute(254, "class", "main-info__content");
            builder.AddAttribute(255, ScopeId);
            builder.OpenElement(256, "div");
            builder.AddAttribute(257, "class", "main-info__value");
            builder.AddAttribute(258, ScopeId);
            builder.AddContent(259, CurrentMemberCard.CardFaceNo);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(260, " ");
            builder.OpenElement(261, "div");
            builder.AddAttribute(262, "class", "main-info__field");
            builder.AddAttribute(263, ScopeId);
            builder.AddMarkupContent(264, $"<div class=\"main-info__label\" {ScopeId}>开卡门店：</div> ");
            builder.OpenElement(265, "div");
            builder.AddAttribute(266, "class", "main-info__content");
            builder.AddAttribute(267, ScopeId);
            builder.OpenElement(268, "div");
            builder.AddAttribute(269, "class", "main-info__value");
            builder.AddAttribute(270, ScopeId);
            builder.AddContent(271, CurrentMemberCard.OpenCardOrgName);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(272, " ");
            builder.OpenElement(273, "div");
            builder.AddAttribute(274, "class", "main-info__field");
            builder.AddAttribute(275, ScopeId);
            builder.AddMarkupContent(276, $"<div class=\"main-info__label\" {ScopeId}>开卡时间：</div> ");
            builder.OpenElement(277, "div");
            builder.AddAttribute(278, "class", "main-info__content");
            builder.AddAttribute(279, ScopeId);
            builder.OpenElement(280, "div");
            builder.AddAttribute(281, "class", "main-info__value");
            builder.AddAttribute(282, ScopeId);
            builder.AddContent(283, CurrentMemberCard.OpenCardTime);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(284, " ");
            builder.OpenElement(285, "div");
            builder.AddAttribute(286, "class", "main-info__field main-info__field--full");
            builder.AddAttribute(287, ScopeId);
            builder.AddMarkupContent(288, $"<div class=\"main-info__label\" {ScopeId}>标签：</div> ");
            builder.OpenElement(289, "div");
            builder.AddAttribute(290, "class", "main-info__content");
            builder.AddAttribute(291, ScopeId);
            builder.OpenElement(292, "div");
            builder.AddAttribute(293, "class", "main-info__tags");
            builder.AddAttribute(294, ScopeId);
            // Existing tags render only when the list is non-empty. The add-tag chip after the
            // loop is always present, so an empty list shows just that chip.
            if (CurrentMemberCard.Tags?.Count > 0)
            {
                foreach (var tag in CurrentMemberCard.Tags)
                {
                    builder.OpenElement(295, "div");
                    builder.AddAttribute(296, "class", "main-info__tag");
                    builder.AddAttribute(297, ScopeId);
                    builder.AddContent(298, tag);
                    builder.CloseElement();
                }
            }
            builder.OpenElement(299, "div");
            builder.AddAttribute(300, "class", "main-info__tag");
            builder.AddAttribute(301, "style", "cursor: pointer;");
            builder.AddAttribute(302, "onclick", EventCallback.Factory.Create(this, OnManageTags));
            builder.AddAttribute(303, ScopeId);
            builder.AddMarkupContent(304, "+添加会员标签");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(305, " ");

            // 资产 / 消费 / 其他 标签页
            builder.OpenElement(306, "div");
            builder.AddAttribute(307, "class", "member-tabs");
            builder.AddAttribute(308, ScopeId);
            builder.OpenElement(309, "div");
            builder.AddAttribute(310, "class", "member-tabs__nav");
            builder.AddAttribute(311, ScopeId);
            builder.OpenElement(312, "div");
            // Each tab gets the selected class by comparison with CurrentTab, and its lambda
            // passes its own Tab value to OnChangeTab.
            builder.AddAttribute(313, "class", "member-tabs__tab " + (CurrentTab == Tab.Assets ? "selected" : ""));
            builder.AddAttribute(314, "onclick", EventCallback.Factory.Create(this, () => OnChangeTab(Tab.Assets)));
            builder.AddAttribute(315, ScopeId);
            builder.AddMarkupContent(316, "资产信息");
            builder.CloseElement();
            builder.AddMarkupContent(317, " ");
            builder.OpenElement(318, "div");
            builder.AddAttribute(319, "class", "member-tabs__tab " + (CurrentTab == Tab.Consume ? "selected" : ""));
            builder.AddAttribute(320, "onclick", EventCallback.Factory.Create(this, () => OnChangeTab(Tab.Consume)));
            builder.AddAttribute(321, ScopeId);
            builder.AddMarkupContent(322, "消费信息");
            builder.CloseElement();
            builder.AddMarkupContent(323, " ");
            builder.OpenElement(324, "div");
            builder.AddAttribute(325, "class", "member-tabs__tab " + (CurrentTab == Tab.Other ? "selected" : ""));
            builder.AddAttribute(326, "onclick", EventCallback.Factory.Create(this, () => OnChangeTab(Tab.Other)));
            builder.AddAttribute(327, ScopeId);
            builder.AddMarkupContent(328, "其他信息");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(329, " ");
            builder.OpenElement(330, "div");
            builder.AddAttribute(331, "class", "member-tabs__content");
            builder.AddAttribute(332, ScopeId);
            // Exactly one content block renders, one branch for each named Tab value.
            if (CurrentTab == Tab.Assets)
            {
                builder.OpenElement(333, "div");
                builder.AddAttribute(334, "class", "member-assets");
                builder.AddAttribute(335, ScopeId);
                builder.OpenElement(336, "div");
                builder.AddAttribute(337, "class", "member-assets__item");
                // Each asset tile opens its own handler on click. The value it shows is read from
                // the card, so it reflects the last fetch of CurrentMemberCard.
                builder.AddAttribute(338, "onclick", EventCallback.Factory.Create(this, GoBalanceFlow));
                builder.AddAttribute(339, ScopeId);
                builder.AddMarkupContent(340, $"<div class=\"member-assets__title\" {ScopeId}>余额</div> ");
                builder.OpenElement(341, "div");
                builder.AddAttribute(342, "class", "member-assets__value");
                builder.AddAttribute(343, ScopeId);
                builder.AddContent(344, CurrentMemberCard.ActualMoney);
                builder.CloseElement();
                builder.AddMarkupContent(345, $" <i class=\"member-assets__arrow iconfont icon-arrow-right\" {ScopeId}></i>");
                builder.CloseElement();
                builder.AddMarkupContent(346, " ");
                builder.OpenElement(347, "div");
                builder.AddAttribute(348, "class", "member-assets__item");
                builder.AddAttribute(349, "onclick", EventCallback.Factory.Create(this, GoScoreFlow));
                builder.AddAttribute(350, ScopeId);
                builder.AddMarkupContent(351, $"<div class=\"member-assets__title\" {ScopeId}>可用积分</div> ");
                builder.OpenElement(352, "div");
                builder.AddAttribute(353, "class", "member-assets__value");
                builder.AddAttribute(354, ScopeId);
                builder.AddContent(355, CurrentMemberCard.Score);
                builder.CloseElement();
                builder.AddMarkupContent(356, $" <i class=\"member-assets__arrow iconfont icon-arrow-right\" {ScopeId}></i>");
                builder.CloseElement();
                builder.AddMarkupContent(357, " ");
                builder.OpenElement(358, "div");
                builder.AddAttribute(359, "class", "member-assets__item");
                builder.AddAttribute(360, "onclick", EventCallback.Factory.Create(this, GoCouponList));
                builder.AddAttribute(361, ScopeId);
                builder.AddMarkupContent(362, $"<div class=\"member-assets__title\" {ScopeId}>优惠券</div> ");
                builder.OpenElement(363, "div");
                builder.AddAttribute(364, "class", "member-assets__value");
                builder.AddAttribute(365, ScopeId);
                builder.AddContent(366, CurrentMemberCard.CouponCount);
                builder.CloseElement();
                builder.AddMarkupContent(367, $" <i class=\"member-assets__arrow iconfont icon-arrow-right\" {ScopeId}></i>");
                builder.CloseElement();
                builder.AddMarkupContent(368, " ");
                builder.OpenElement(369, "div");
                builder.AddAttribute(370, "class", "member-assets__item");
                builder.AddAttribute(371, "onclick", EventCallback.Factory.Create(this, GoGiftCardList));
                builder.AddAttribute(372, ScopeId);
                builder.AddMarkupContent(373, $"<div class=\"member-assets__title\" {ScopeId}>礼品卡</div> ");
                builder.OpenElement(374, "div");
                builder.AddAttribute(375, "class", "member-assets__value");
                builder.AddAttribute(376, ScopeId);
                builder.AddContent(377, CurrentMemberCard.GiftCardCount);
                builder.CloseElement();
                builder.AddMarkupContent(378, $" <i class=\"member-assets__arrow iconfont icon-arrow-right\" {ScopeId}></i>");
                builder.CloseElement();
                builder.AddMarkupContent(379, " ");
                builder.OpenElement(380, "div");
                builder.AddAttribute(381, "class", "member-assets__item");
                builder.AddAttribute(382, "onclick", EventCallback.Factory.Create(this, GoWineOrderList));
                builder.AddAttribute(383, ScopeId);
                builder.AddMarkupContent(384, $"<div class=\"member-assets__title\" {ScopeId}>存酒</div> ");
                builder.OpenElement(385, "div");
                builder.AddAttribute(386, "class", "member-assets__value");
                builder.AddAttribute(387, ScopeId);
                // Shows the copy that SearchWineInfo writes onto the card, not the page's own
                // WineOrderCount field.
                builder.AddContent(388, CurrentMemberCard.WineOrderCount);
                builder.CloseElement();
                builder.AddMarkupContent(389, $" <i class=\"member-assets__arrow iconfont icon-arrow-right\" {ScopeId}></i>");
                builder.CloseElement();
                builder.AddMarkupContent(390, " ");
                builder.OpenElement(391, "div");
                builder.AddAttribute(392, "class", "member-assets__item");
                builder.AddAttribute(393, "onclick", EventCallback.Factory.Create(this, GoEquitiesCardList));
                builder.AddAttribute(394, ScopeId);
                builder.AddMarkupContent(395, $"<div class=\"member-assets__title\" {ScopeId}>权益卡</div> ");
                builder.OpenElement(396, "div");
                builder.AddAttribute(397, "class", "member-assets__value");
                builder.AddAttribute(398, ScopeId);
                builder.AddContent(399, CurrentMemberCard.EquitiesCardCount);
                builder.CloseElement();
                builder.AddMarkupContent(400, $" <i class=\"member-assets__arrow iconfont icon-arrow-right\" {ScopeId}></i>");
                builder.CloseElement();
                builder.AddMarkupContent(401, " ");
                builder.OpenElement(402, "div");
                builder.AddAttribute(403, "class", "member-assets__item");
                builder.AddAttribute(404, "onclick", EventCallback.Factory.Create(this, GoRechargeInvoiceRecord));
                builder.AddAttribute(405, ScopeId);
                builder.AddMarkupContent(406, $"<div class=\"member-assets__title\" {ScopeId}>储值开票记录</div> ");
                builder.OpenElement(407, "div");
                builder.AddAttribute(408, "class", "member-assets__value");
                builder.AddAttribute(409, ScopeId);
                builder.AddContent(410, CurrentMemberCard.InvoiceRecordCount);
                builder.CloseElement();
                builder.AddMarkupContent(411, $" <i class=\"member-assets__arrow iconfont icon-arrow-right\" {ScopeId}></i>");
                builder.CloseElement();
                builder.AddMarkupContent(412, " ");
                builder.OpenElement(413, "div");
                builder.AddAttribute(414, "class", "member-assets__item");
                // The recharge tile hands off to the parent through OnGoRecharge instead of
                // opening a dialog.
                builder.AddAttribute(415, "onclick", EventCallback.Factory.Create(this, GoMemberRechargeList));
                builder.AddAttribute(416, ScopeId);
                builder.AddMarkupContent(417, $"<div class=\"member-assets__title\" {ScopeId}>充值明细</div> ");
                builder.OpenElement(418, "div");
                builder.AddAttribute(419, "class", "member-assets__value");
                builder.AddAttribute(420, ScopeId);
                builder.AddContent(421, CurrentMemberCard.RechargeAmount);
                builder.CloseElement();
                builder.AddMarkupContent(422, $" <i class=\"member-assets__arrow iconfont icon-arrow-right\" {ScopeId}></i>");
                builder.CloseElement();
                builder.AddMarkupContent(423, " ");
                builder.OpenElement(424, "div");
                builder.AddAttribute(425, "class", "member-assets__item");
                builder.AddAttribute(426, "onclick", EventCallback.Factory.Create(this, GoMemberConsumeList));
                builder.AddAttribute(427, ScopeId);
                builder.AddMarkupContent(428, $"<div class=\"member-assets__title\" {ScopeId}>会员消费明细</div> ");
                builder.OpenElement(429, "div");
                builder.AddAttribute(430, "class", "member-assets__value");
                builder.AddAttribute(431, ScopeId);
                builder.AddContent(432, CurrentMemberCard.ConsumeAmount);
                builder.CloseElement();
                builder.AddMarkupContent(433, $" <i class=\"member-assets__arrow iconfont icon-arrow-right\" {ScopeId}></i>");
                builder.CloseElement();
                builder.CloseElement();
            }
            else if (CurrentTab == Tab.Consume)
            {
                builder.OpenElement(434, "div");
                builder.AddAttribute(435, "class", "consume-info");
                builder.AddAttribute(436, ScopeId);
                builder.OpenElement(437, "div");
                builder.AddAttribute(438, "class", "consume-info__item");
                builder.AddAttribute(439, ScopeId);
                builder.AddMarkupContent(440, $"<div class=\"consume-info__label\" {ScopeId}>最近消费时间</div> ");
                builder.OpenElement(441, "div");
                builder.AddAttribute(442, "class", "consume-info__value");
                builder.AddAttribute(443, ScopeId);
                builder.AddContent(444, CurrentMemberCard.LastConsumeTime);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(445, " ");
                builder.OpenElement(446, "div");
                builder.AddAttribute(447, "class", "consume-info__item");
                builder.AddAttribute(448, ScopeId);
                builder.AddMarkupContent(449, $"<div class=\"consume-info__label\" {ScopeId}>累计消费次数</div> ");
                builder.OpenElement(450, "div");
                builder.AddAttribute(451, "class", "consume-info__value");
                builder.AddAttribute(452, ScopeId);
                builder.AddContent(453, CurrentMemberCard.ConsumeTimes);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(454, " ");
                builder.OpenElement(455, "div");
                builder.AddAttribute(456, "class", "consume-info__item");
                builder.AddAttribute(457, ScopeId);
                builder.AddMarkupContent(458, $"<div class=\"consume-info__label\" {ScopeId}>累计消费金额（元）</div> ");
                builder.OpenElement(459, "div");
                builder.AddAttribute(460, "class", "consume-info__value");
                builder.AddAttribute(461, ScopeId);
                // The currency sign is static markup placed before the encoded amount.
                builder.AddMarkupContent(462, "¥");
                builder.AddContent(463, CurrentMemberCard.ConsumeAmount);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(464, " ");
                builder.OpenElement(465, "div");
                builder.AddAttribute(466, "class", "consume-info__item");
                builder.AddAttribute(467, ScopeId);
                builder.AddMarkupContent(468, $"<div class=\"consume-info__label\" {ScopeId}>消费均价（元）</div> ");
                builder.OpenElement(469, "div");
                builder.AddAttribute(470, "class", "consume-info__value");
                builder.AddAttribute(471, ScopeId);
                builder.AddMarkupContent(472, "¥");
                // The average spend is guarded against division by zero: with ConsumeTimes 0 it
                // shows 0. With ConsumeAmount 250 and ConsumeTimes 4, the quotient 62.5 is passed
                // through ToFixed(2) before display.
                builder.AddContent(473, CurrentMemberCard.ConsumeTimes > 0
                    ? (CurrentMemberCard.ConsumeAmount / CurrentMemberCard.ConsumeTimes).ToFixed(2)
                    : 0m);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(474, " ");
                builder.OpenElement(475, "div");
                builder.AddAttribute(476, "class", "consume-info__item");
                builder.AddAttribute(477, ScopeId);
                builder.AddMarkupContent(478, $"<div class=\"consume-info__label\" {ScopeId}>累计充值</div> ");
                builder.OpenElement(479, "div");
                builder.AddAttribute(480, "class", "consume-info__value");
                builder.AddAttribute(481, ScopeId);
                builder.AddMarkupContent(482, "¥");
                builder.AddContent(483, CurrentMemberCard.RechargeAmount);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(484, " ");
                builder.OpenElement(485, "div");
                builder.AddAttribute(486, "class", "consume-info__item");
                builder.AddAttribute(487, ScopeId);
                builder.AddMarkupContent(488, $"<div class=\"consume-info__label\" {ScopeId}>累计积分</div> ");
                builder.OpenElement(489, "div");
                builder.AddAttribute(490, "class", "consume-info__value");
                builder.AddAttribute(491, ScopeId);
                builder.AddContent(492, CurrentMemberCard.TotalScore);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else if (CurrentTab == Tab.Other)
            {
                builder.OpenElement(493, "div");
                builder.AddAttribute(494, "class", "other-info");
                builder.AddAttribute(495, ScopeId);
                builder.OpenElement(496, "div");
                builder.AddAttribute(497, "class", "other-info__item");
                builder.AddAttribute(498, ScopeId);
                // Labels and icons are static markup; only the values below come from the card,
                // and they are encoded.
                builder.AddMarkupContent(499, $"<div class=\"other-info__label\" {ScopeId}><i class=\"iconfont icon-email\" {ScopeId}></i> <span {ScopeId}>电子邮箱</span></div> ");
                builder.OpenElement(500, "div");
                builder.AddAttribute(501, "class", "other-info__value");
                builder.AddAttribute(502, ScopeId);
                builder.AddContent(503, CurrentMemberCard.Email);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(504, " ");
                builder.OpenElement(505, "div");
                builder.AddAttribute(506, "class", "other-info__item");
                builder.AddAttribute(507, ScopeId);
                builder.AddMarkupContent(508, $"<div class=\"other-info__label\" {ScopeId}><i class=\"iconfont icon-invoice\" {ScopeId}></i> <span {ScopeId}>发票抬头</span></div> ");
                builder.OpenElement(509, "div");
                builder.AddAttribute(510, "class", "other-info__value");
                builder.AddAttribute(511, ScopeId);
                builder.AddContent(512, CurrentMemberCard.InvoiceTitle);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(513, " ");
                builder.OpenElement(514, "div");
                builder.AddAttribute(515, "class", "other-info__item");
                builder.AddAttribute(516, ScopeId);
                builder.AddMarkupContent(517, $"<div class=\"other-info__label\" {ScopeId}><i class=\"iconfont icon-address\" {ScopeId}></i> <span {ScopeId}>联系地址</span></div> ");
                builder.OpenElement(518, "div");
                builder.AddAttribute(519, "class", "other-info__value");
                builder.AddAttribute(520, ScopeId);
                builder.AddContent(521, CurrentMemberCard.Address);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(522, " ");
                builder.OpenElement(523, "div");
                builder.AddAttribute(524, "class", "other-info__item");
                builder.AddAttribute(525, ScopeId);
                builder.AddMarkupContent(526, $"<div class=\"other-info__label\" {ScopeId}><i class=\"iconfont icon-edit\" {ScopeId}></i> <span {ScopeId}>会员备注</span></div> ");
                builder.OpenElement(527, "div");
                builder.AddAttribute(528, "class", "other-info__value");
                builder.AddAttribute(529, ScopeId);
                builder.AddContent(530, CurrentMemberCard.Remark);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(531, " ");

            // 底部操作按钮
            builder.OpenElement(532, "div");
            // The bottom actions render only while a card is selected, which all of their handlers
            // need, because each reads CurrentMemberCard.
            builder.AddAttribute(533, "class", "member-actions");
            builder.AddAttribute(534, ScopeId);
            builder.OpenElement(535, "button");
            builder.AddAttribute(536, "class", "m-btn m-btn--default m-btn--lg member-actions__btn");
            builder.AddAttribute(537, "onclick", EventCallback.Factory.Create(this, GoMemberCardScoreChange));
            builder.AddAttribute(538, ScopeId);
            builder.AddMarkupContent(539, "积分调整");
            builder.CloseElement();
            builder.AddMarkupContent(540, " ");
            builder.OpenElement(541, "button");
            builder.AddAttribute(542, "class", "m-btn m-btn--default m-btn--lg member-actions__btn");
            builder.AddAttribute(543, "onclick", EventCallback.Factory.Create(this, GoMemberCardBalanceChange));
            builder.AddAttribute(544, ScopeId);
            builder.AddMarkupContent(545, "余额调整");
            builder.CloseElement();
            builder.AddMarkupContent(546, " ");
            builder.OpenElement(547, "button");
            builder.AddAttribute(548, "class", "m-btn m-btn--default m-btn--lg member-actions__btn");
            builder.AddAttribute(549, "onclick", EventCallback.Factory.Create(this, GoPushCoupon));
            builder.AddAttribute(550, ScopeId);
            builder.AddMarkupContent(551, "发优惠券");
            builder.CloseElement();
            builder.AddMarkupContent(552, " ");
            builder.OpenElement(553, "button");
            builder.AddAttribute(554, "class", "m-btn m-btn--default m-btn--lg member-actions__btn");
            builder.AddAttribute(555, "onclick", EventCallback.Factory.Create(this, GoBuyEquitiesCard));
            builder.AddAttribute(556, ScopeId);
            builder.AddMarkupContent(557, "购买权益卡");
            builder.CloseElement();
            builder.AddMarkupContent(558, " ");
            builder.OpenElement(559, "button");
            builder.AddAttribute(560, "class", "m-btn m-btn--default m-btn--lg member-actions__btn");
            builder.AddAttribute(561, "onclick", EventCallback.Factory.Create(this, GoMemberBuyCouponPackage));
            builder.AddAttribute(562, ScopeId);
            builder.AddMarkupContent(563, "购买券包");
            builder.CloseElement();
            builder.AddMarkupContent(564, " ");
            builder.OpenElement(565, "button");
            builder.AddAttribute(566, "class", "m-btn m-btn--secondary-gradient m-btn--lg member-actions__btn");
            // Recharge gets the secondary gradient style, unlike the default-styled buttons before
            // it. The same handler also runs after a new card is opened with the recharge option.
            builder.AddAttribute(567, "onclick", EventCallback.Factory.Create(this, GoMemberCardRecharge));
            builder.AddAttribute(568, ScopeId);
            builder.AddMarkupContent(569, "充值");
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            // Placeholder shown whenever no card is selected, including before the first search
            // and after OnReset.
            builder.AddMarkupContent(570, $"<div class=\"member-empty\" {ScopeId}><img class=\"member-empty__image\" src=\"/images/common/empty/member.png\" draggable=\"false\" {ScopeId}> <p class=\"member-empty__title\" {ScopeId}>暂无会员信息</p></div>");
        }
        builder.CloseElement();
        builder.CloseElement();
    }
}
