/*
 * Backs the incoming friend-request list. GetFriendRequestList asks the TIM SDK, on a worker
 * thread, for incoming pendencies starting at curSeq, and shows a loading text while it waits.
 * OnTIMFriendshipPendencyListCallBack turns a page of results into UserProfileRequestEntity items
 * through the AutoMapper profile and stores them in Iinvites. AgreeEvent and RefuseEvent send an
 * accept-and-add or a reject answer for one entry; on success they drop that entry from Iinvites,
 * so the view updates without another fetch.
 */
using AutoMapper;
using Caliburn.Micro;
using RenbeNor.Domain;
using Infrastructure;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using static System.Net.Mime.MediaTypeNames;
using System.Windows;
using Albevan.FFMPEG;
using Volo.Abp.DependencyInjection;
using NLog;
using System.Windows.Controls;

using TIM;
using System.Windows.Threading;
using static TIM.TImSdkService;

namespace CybeLix.RenbeNor
{
    public class FriendRequestViewModel : BaseFriendViewModel
    {
        /// <summary>
        /// The list starts as an empty collection, so the view can bind to it before the first page
        /// arrives.
        /// </summary>
        private BindableCollection<UserProfileRequestEntity> iinvites = new BindableCollection<UserProfileRequestEntity>();

        public BindableCollection<UserProfileRequestEntity> Iinvites
        {
            get => iinvites;
            set
            {
                // For this collection type object.Equals compares references. Assigning the same
                // instance again raises no change notice, while a fresh collection, such as the
                // one the page callback creates, always notifies.
                if (object.Equals(iinvites, value))
                {
                    return;
                }

                iinvites = value;
                NotifyOfPropertyChange(() => Iinvites);
            }
        }
               

        private int badge;
        public int Badge
        {
            get { return badge; }
            set
            {
                if (badge == value)
                {
                    return;
                }
                badge = value;
                NotifyOfPropertyChange(() => Badge);
            }
        }

        private string processText;

        public string ProcessText
        {
            get { return processText; }
            set
            {
                // The comparison is ordinal, so only an exact text change notifies.
                if (string.Equals(processText, value, StringComparison.Ordinal))
                {
                    return;
                }

                processText = value;
                NotifyOfPropertyChange(() => ProcessText);
            }
        }

        private readonly IEventAggregator eventAggregator;
        public FriendRequestViewModel(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
            // The mapper must exist before any page callback runs, since the callback maps through
            // it.
            CreateMapper();
        }
        private IMapper _mapper;
        /// <summary>
        /// 初始化AutoMapper
        /// </summary>
        private void CreateMapper()
        {
            // This mapper knows only the maps in PendencyInfoAutoIinviteMapperProfile, and the
            // List<UserProfileRequestEntity> mapping in the callback relies on those maps.
            var mapperConfig = new MapperConfiguration(cfg =>
            {
                cfg.AddProfile(new PendencyInfoAutoIinviteMapperProfile());
            });
            _mapper = mapperConfig.CreateMapper();
        }

        /// <summary>
        /// This is the paging cursor: it is 0 until a non-empty page arrives, then holds the
        /// Pendency_Page_Current_Seq of the latest page, which the next GetFriendRequestList passes
        /// to the SDK.
        /// </summary>
        private int currentSeq;
        private int curSeq
        {
            get { return currentSeq; }
            set
            {
                if (currentSeq == value)
                {
                    return;
                }
                currentSeq = value;
                NotifyOfPropertyChange(() => curSeq);
            }
        }

        public async Task GetFriendRequestList()
        {
            // The text is set before the await, so the view shows it while the SDK call runs, and
            // it is cleared once that call returns.
            ProcessText = "数据请求中...";
            // Task.Run keeps the synchronous SDK call off the calling thread. Only incoming
            // (ComeIn) pendencies are requested.
            TIM.DoTIMResult response = await Task.Run(() =>
            {
                return TIM.TImSdkService.GetInstance.TIMFriendshipGetPendencyList(curSeq, TIM.TIMFriendPendencyType.TimPendencyTypeComeIn);
            });
            ProcessText = "";
        }
        /// <summary>
        /// 用于接收好友请求分页数据
        /// </summary>
        /// <param name="pendencyPage"></param>
        public void OnTIMFriendshipPendencyListCallBack(PendencyPage pendencyPage)
        {
            // A null page, or one with no pendency entries, is ignored, so the cursor and the
            // current list stay as they were.
            if (pendencyPage != null)
            {
                if (pendencyPage.Pendency_Page_Pendency_Info_Array.Count > 0)
                {
                    curSeq = pendencyPage.Pendency_Page_Current_Seq;
                    // Each page replaces Iinvites instead of being appended, so only the latest
                    // non-empty page is shown; e.g. a page of 3 after a page of 5 leaves 3 items.
                    var items = _mapper.Map<List<UserProfileRequestEntity>>(pendencyPage.Pendency_Page_Pendency_Info_Array);
                    Iinvites = new BindableCollection<UserProfileRequestEntity>(items);
                }
            }
        }

        public async Task AgreeEvent(UserProfileRequestEntity userProfile)
        {
            var response = await Task.Run(() =>
            {
                // The entity's Idenitifer and RemarkName go into the response along with the
                // agree-and-add action.
                TIM.FriendRespone friendRespone = new TIM.FriendRespone(userProfile.Idenitifer,
                    TIM.TIMFriendResponseAction.TIM_RESPONSE_ACTION_AGREE_AND_ADD,
                    userProfile.RemarkName);
                return TIM.TImSdkService.GetInstance.TIMFriendshipHandleFriendAddRequest(friendRespone);
            });
            // Code 0 is taken as success, and the entry is removed locally without refetching. Any
            // other code leaves the entry listed and shows the SDK message as a toast on the UI
            // thread.
            if (response.Code==0)
            {
                Iinvites.Remove(userProfile);
            }
            else
            {
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg(response.Message));
            }
        }
        public async Task RefuseEvent(UserProfileRequestEntity userProfile)
        {
            var response = await Task.Run(() =>
            {
                // This follows the same flow as AgreeEvent and differs only in sending the reject
                // action.
                TIM.FriendRespone friendRespone = new TIM.FriendRespone(userProfile.Idenitifer,
                    TIM.TIMFriendResponseAction.TIM_RESPONSE_ACTION_REJECT,
                    userProfile.RemarkName);
                return TIM.TImSdkService.GetInstance.TIMFriendshipHandleFriendAddRequest(friendRespone);
            });
            if (response.Code == 0)
            {
                Iinvites.Remove(userProfile);
            }
            else
            {
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg(response.Message));
            }
        }

    }
}
