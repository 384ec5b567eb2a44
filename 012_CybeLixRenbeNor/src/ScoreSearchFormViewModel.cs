/*
 * Backs a score search form. As soon as it is constructed it fetches six option lists from
 * IConduitRepository: score types, catheter rooms, hospitals, disciplines, provinces and cities.
 * It exposes each list beside a selected item for binding, and on search it copies the chosen ids
 * into a PointSearchFrom passed to SearchResultCallBack. Every setter raises PropertyChanged only
 * when the new value is not Equals to the old one. DoSearchEvent and ReSetSearchEvent share one
 * pending PointSearchFrom: a search fills it, hands it off and swaps in a new instance, while a
 * reset clears the selections and that pending instance.
 */
using Caliburn.Micro;
using RenbeNor.Domain;
using System;
using System.ComponentModel;

//评分查询表单
namespace CybeLix.RenbeNor
{
    public class ScoreSearchFormViewModel : Screen
    {
        /// <summary>
        /// 导管室
        /// </summary>
        private BindableCollection<CatheterRoomSearch> _catheterRoomSearchs;
        /// <summary>
        /// The list setter returns early when the new value Equals the current one, so assigning
        /// the same instance again raises no notification. GetSearchData assigns newly built
        /// collections instead.
        /// </summary>
        public BindableCollection<CatheterRoomSearch> CatheterRoomSearchs
        {
            get { return _catheterRoomSearchs; }
            set
            {
                if (Equals(_catheterRoomSearchs, value))
                {
                    return;
                }

                _catheterRoomSearchs = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CatheterRoomSearchs)));
            }
        }

        /// <summary>
        /// 导管室
        /// </summary>
        private CatheterRoomSearch _selectCatheterRoomSearch;
        /// <summary>
        /// Null until the user picks a room. DoSearchEvent copies the id only from a non-null
        /// selection, and ReSetSearchEvent sets it back to null.
        /// </summary>
        public CatheterRoomSearch SelectCatheterRoomSearch
        {
            get { return _selectCatheterRoomSearch; }
            set
            {
                if (Equals(_selectCatheterRoomSearch, value))
                {
                    return;
                }

                _selectCatheterRoomSearch = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectCatheterRoomSearch)));
            }
        }

        /// <summary>
        /// 评分城市
        /// </summary>
        private BindableCollection<CitySearch> _citySearchs;
        /// <summary>
        /// Filled from the response's Citys list; nothing in this class filters it by the selected
        /// province.
        /// </summary>
        public BindableCollection<CitySearch> CitySearchs
        {
            get { return _citySearchs; }
            set
            {
                if (Equals(_citySearchs, value))
                {
                    return;
                }

                _citySearchs = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CitySearchs)));
            }
        }

        /// <summary>
        /// 评分城市
        /// </summary>
        private CitySearch _selectCitySearch;
        public CitySearch SelectCitySearch
        {
            get
            {
                return _selectCitySearch;
            }
            set
            {
                if (Equals(_selectCitySearch, value))
                {
                    return;
                }

                _selectCitySearch = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectCitySearch)));
            }
        }

        /// <summary>
        /// 专科；
        /// </summary>
        private BindableCollection<DisciplineSearch> _disciplineSearchs;
        public BindableCollection<DisciplineSearch> DisciplineSearchs
        {
            get { return _disciplineSearchs; }
            set
            {
                if (Equals(_disciplineSearchs, value))
                {
                    return;
                }

                _disciplineSearchs = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DisciplineSearchs)));
            }
        }


        /// <summary>
        /// 专科；
        /// </summary>
        private DisciplineSearch _selectDisciplineSearch;
        public DisciplineSearch SelectDisciplineSearch
        {
            get { return _selectDisciplineSearch; }
            set
            {
                if (Equals(_selectDisciplineSearch, value))
                {
                    return;
                }

                _selectDisciplineSearch = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectDisciplineSearch)));
            }
        }

        /// <summary>
        /// 医院选择
        /// </summary>
        private BindableCollection<HospitalSearch> _hospitalSearchs;
        public BindableCollection<HospitalSearch> HospitalSearchs
        {
            get { return _hospitalSearchs; }
            set
            {
                if (Equals(_hospitalSearchs, value))
                {
                    return;
                }

                _hospitalSearchs = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(HospitalSearchs)));
            }
        }

        /// <summary>
        /// 医院选择
        /// </summary>
        private HospitalSearch _selectHospitalSearch;
        /// <summary>
        /// Cleared by ReSetSearchEvent like the others. When it is null at search time, the form's
        /// HospitalId is left as it is.
        /// </summary>
        public HospitalSearch SelectHospitalSearch
        {
            get { return _selectHospitalSearch; }
            set
            {
                if (Equals(_selectHospitalSearch, value))
                {
                    return;
                }

                _selectHospitalSearch = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectHospitalSearch)));
            }
        }

        /// <summary>
        /// 省份
        /// </summary>
        private BindableCollection<ProvinceSearch> _provinceSearchs;
        public BindableCollection<ProvinceSearch> ProvinceSearchs
        {
            get { return _provinceSearchs; }
            set
            {
                if (Equals(_provinceSearchs, value))
                {
                    return;
                }

                _provinceSearchs = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ProvinceSearchs)));
            }
        }

        /// <summary>
        /// 省份
        /// </summary>
        private ProvinceSearch _selectProvinceSearch;
        public ProvinceSearch SelectProvinceSearch
        {
            get { return _selectProvinceSearch; }
            set
            {
                if (Equals(_selectProvinceSearch, value))
                {
                    return;
                }

                _selectProvinceSearch = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectProvinceSearch)));
            }
        }

        /// <summary>
        /// 分数类型
        /// </summary>
        private BindableCollection<ScoreTypeSearch> _scoreTypeSearchs;
        /// <summary>
        /// The selected item's ScoreTypeId is cast to the ScoreType enum in DoSearchEvent, and that
        /// cast does not check that the value is a defined member.
        /// </summary>
        public BindableCollection<ScoreTypeSearch> ScoreTypeSearchs
        {
            get { return _scoreTypeSearchs; }
            set
            {
                if (Equals(_scoreTypeSearchs, value))
                {
                    return;
                }

                _scoreTypeSearchs = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ScoreTypeSearchs)));
            }
        }

        /// <summary>
        /// 分数类型
        /// </summary>
        private ScoreTypeSearch _selectScoreTypeSearch;
        public ScoreTypeSearch SelectScoreTypeSearch
        {
            get { return _selectScoreTypeSearch; }
            set
            {
                if (Equals(_selectScoreTypeSearch, value))
                {
                    return;
                }

                _selectScoreTypeSearch = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectScoreTypeSearch)));
            }
        }

        /// <summary>
        /// 搜索结果回调；
        /// </summary>
        public Action<PointSearchFrom> SearchResultCallBack;
        //点击搜索条件封装
        private PointSearchFrom pointSearchFromItem = new PointSearchFrom();

        /// <summary>
        /// Read once, by GetSearchData, to load every option list.
        /// </summary>
        private readonly IConduitRepository conduitRepository;
        /// <summary>
        /// Used here only to publish a toast when loading does not return the expected status code.
        /// </summary>
        private readonly IEventAggregator eventAggregator;

        /// <summary>
        /// Starts loading the options immediately. GetSearchData is async void and is not awaited,
        /// so the constructor returns before the lists are filled, and they stay null until the
        /// repository call completes.
        /// </summary>
        public ScoreSearchFormViewModel(IConduitRepository conduitRepository, IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
            this.conduitRepository = conduitRepository;
            GetSearchData();
        }

        /// <summary>
        /// 获取搜索数据
        /// </summary>
        private async void GetSearchData()
        {
            var scoreSearchResult = await conduitRepository.GetScoreSelectAsync();
            // Lists are filled only when the result is non-null and its StatusCode equals this
            // literal; anything else, a null result included, goes to the toast branch.
            if (scoreSearchResult?.StatusCode == "000000")
            {
                // Each list is replaced by a new BindableCollection copied from the response, and
                // current selections are kept as they are.
                ScoreTypeSearchs = new BindableCollection<ScoreTypeSearch>(scoreSearchResult.Data.ScoreTypes);
                CatheterRoomSearchs = new BindableCollection<CatheterRoomSearch>(scoreSearchResult.Data.CatheterRooms);
                HospitalSearchs = new BindableCollection<HospitalSearch>(scoreSearchResult.Data.Hospitals);
                DisciplineSearchs = new BindableCollection<DisciplineSearch>(scoreSearchResult.Data.Disciplines);
                ProvinceSearchs = new BindableCollection<ProvinceSearch>(scoreSearchResult.Data.Provinces);
                CitySearchs = new BindableCollection<CitySearch>(scoreSearchResult.Data.Citys);
            }
            else
            {
                // For a null result the null-conditional passes a null message to the toast.
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg(scoreSearchResult?.StatusMessage));
            }

        }


        /// <summary>
        /// 搜索事件
        /// </summary>
        public void DoSearchEvent()
        {
            //分数类型
            if (SelectScoreTypeSearch != null)
            {
                // The int ScoreTypeId is cast to the ScoreType enum. Each unselected filter leaves
                // the pending form's field as it is.
                pointSearchFromItem.ScoreType = (ScoreType)SelectScoreTypeSearch.ScoreTypeId;
            }
            //导管室
            if (SelectCatheterRoomSearch != null)
            {
                pointSearchFromItem.CatheterRoomId = SelectCatheterRoomSearch.CatheterRoomId;
            }
            //医院选择
            if (SelectHospitalSearch != null)
            {
                pointSearchFromItem.HospitalId = SelectHospitalSearch.HospitalId;
            }
            //专科选择
            if (SelectDisciplineSearch != null)
            {
                pointSearchFromItem.DisciplineId = SelectDisciplineSearch.DisciplineId;
            }
            //评分城市
            if (SelectCitySearch != null)
            {
                pointSearchFromItem.CityId = SelectCitySearch.CityId;
            }

            //省份
            if (SelectProvinceSearch != null)
            {
                pointSearchFromItem.ProvinceId = SelectProvinceSearch.ProvinceId;
            }

            // The callback gets the instance that was just filled; with no subscriber, the filled
            // form is simply discarded.
            SearchResultCallBack?.Invoke(pointSearchFromItem);
            // Swapping in a new form means this class never writes to the object passed out again,
            // and the next search starts from a fresh form.
            pointSearchFromItem = new PointSearchFrom();
        }

        /// <summary>
        /// 重置搜索
        /// </summary>
        public void ReSetSearchEvent()
        {
            // Setting each selection to null through its setter notifies the bound pickers of
            // every selection that was set.
            SelectScoreTypeSearch = null;
            SelectCatheterRoomSearch = null;
            SelectHospitalSearch = null;
            SelectHospitalSearch = null;
            SelectCitySearch = null;
            SelectProvinceSearch = null;
            SelectDisciplineSearch = null;

            // Clears the pending form; the instance already passed to SearchResultCallBack is a
            // different object and keeps its values.
            pointSearchFromItem?.Reset();

        }


    }


}
