/*
 * Runs a dialog where the user picks a discipline category and then a discipline within it. When
 * the view loads, categories are fetched from the authentication repository. Choosing a category
 * fills the discipline list from that category's own Disciplines, and ButtonStateChanged enables
 * the confirm button only while a discipline is chosen. On deactivation the chosen discipline,
 * which may be null, is passed to DisciplineCallBackAction before all state is cleared, so the
 * caller must set the callback before the screen closes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using RenbeNor.Domain;
using RenbeNor.Domain.Authen;

namespace CybeLix.RenbeNor;

public class SelectDisciplineViewModel:Screen
{
    private readonly IAuthenRepository _authenRepository;
    /// <summary>
    /// Both collections start empty so bindings and Clear work before the repository answers;
    /// OnDeactivateAsync sets them to null, so the lists are only usable between load and close.
    /// </summary>
    private BindableCollection<DisciplineCategory> disciplineCategoryCollection=new BindableCollection<DisciplineCategory>();
    private BindableCollection<Discipline> disciplineCollection=new BindableCollection<Discipline>();
    private DisciplineCategory selectedDisciplineCategory;
    private Discipline selectedDiscipline;
    private bool buttonIsEnable;
    public BindableCollection<DisciplineCategory> DisciplineCategoryCollection
    {
        get=>disciplineCategoryCollection;
        set
        {
            if (Equals(disciplineCategoryCollection, value))
            {
                return;
            }

            disciplineCategoryCollection = value;
            NotifyOfPropertyChange(nameof(DisciplineCategoryCollection));
        }
    }
    
    public BindableCollection<Discipline> DisciplineCollection
    {
        get=>disciplineCollection;
        set
        {
            if (Equals(disciplineCollection, value))
            {
                return;
            }

            disciplineCollection = value;
            NotifyOfPropertyChange(nameof(DisciplineCollection));
        }
    }
    
    public DisciplineCategory SelectedDisciplineCategory
    {
        get=>selectedDisciplineCategory;
        set
        {
            if (Equals(selectedDisciplineCategory, value))
            {
                return;
            }

            selectedDisciplineCategory = value;
            NotifyOfPropertyChange(nameof(SelectedDisciplineCategory));
        }
    }
    
    public Discipline SelectedDiscipline
    {
        get=>selectedDiscipline;
        set
        {
            if (Equals(selectedDiscipline, value))
            {
                return;
            }

            selectedDiscipline = value;
            NotifyOfPropertyChange(nameof(SelectedDiscipline));
        }
    }

    public bool ButtonIsEnable
    {
        get => buttonIsEnable;
        set
        {
            if (buttonIsEnable == value) return;
            buttonIsEnable = value;
            NotifyOfPropertyChange();
        }
    }
    public SelectDisciplineViewModel(IAuthenRepository authenRepository)
    {
        _authenRepository = authenRepository;
        DisplayName = "";
    }
    
    /// <summary>
    /// Set by the caller and invoked once from OnDeactivateAsync with the selected discipline,
    /// which is null if the user closed without choosing one.
    /// </summary>
    private Action<Discipline> disciplineCallBackAction;
    public Action<Discipline> DisciplineCallBackAction
    {
        get{return disciplineCallBackAction;}
        set
        {
            if (Equals(disciplineCallBackAction, value))
            {
                return;
            }
            disciplineCallBackAction = value;
            NotifyOfPropertyChange(nameof(DisciplineCallBackAction));
        }
    }
    protected override Task OnActivateAsync(CancellationToken cancellationToken)
    {
        return base.OnActivateAsync(cancellationToken);
    }

    protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
    {
        // The callback must run before the fields are cleared because it reads SelectedDiscipline;
        // in the reverse order it would always receive null.
        DisciplineCallBackAction?.Invoke(SelectedDiscipline);
        DisciplineCategoryCollection=null;
        DisciplineCollection=null;
        SelectedDisciplineCategory = null;
        SelectedDiscipline = null;
        // After the callback is nulled, a later deactivation invokes nothing, so the caller is
        // notified once.
        DisciplineCallBackAction = null;
        return base.OnDeactivateAsync(close, cancellationToken);
    }

    /// <summary>
    /// The override returns void, hence async void; base.OnViewLoaded runs only after the category
    /// fetch has finished.
    /// </summary>
    protected override async void OnViewLoaded(object view)
    {
        await AddDisciplineCategorys();
        base.OnViewLoaded(view);
        
    }

    /// <summary>
    /// The whole category collection is replaced, with a change notice, only when the response is
    /// non-null and its StatusCode equals "000000"; any other result leaves the current list
    /// unchanged.
    /// </summary>
    private async Task AddDisciplineCategorys()
    {
        var repositoryResponse = await _authenRepository.GetDisciplineCategoryListAsync();
        if (repositoryResponse?.StatusCode == "000000")
        {
            DisciplineCategoryCollection= new BindableCollection<DisciplineCategory>(repositoryResponse.Data);
        }
    }
    
    /// <summary>
    /// Conditional("DEBUG") drops every call to this method from builds without the DEBUG symbol;
    /// it appends fixed sample categories to the current collection.
    /// </summary>
    [Conditional("DEBUG")]
    private void AddDebugDisciplineCategorys()
    {
        DisciplineCategoryCollection.Add(new DisciplineCategory()
        {
            DdisciplineCategoryId = 1,
            Name = "内科",
            Disciplines = new List<Discipline>()
            {
                new Discipline()
                {
                    DisciplineId = 1,
                    DisciplineName = "心血管内科"
                },
                new Discipline()
                {
                    DisciplineId = 1,
                    DisciplineName = "神经内科"
                }
            }
        });
        DisciplineCategoryCollection.Add(new DisciplineCategory()
        {
            DdisciplineCategoryId = 2,
            Name = "外科"
        });
        DisciplineCategoryCollection.Add(new DisciplineCategory()
        {
            DdisciplineCategoryId = 3,
            Name = "骨外科"
        });
        DisciplineCategoryCollection.Add(new DisciplineCategory()
        {
            DdisciplineCategoryId = 4,
            Name = "眼科学"
        });
        DisciplineCategoryCollection.Add(new DisciplineCategory()
        {
            DdisciplineCategoryId = 5,
            Name = "介入医学科"
        });
        DisciplineCategoryCollection.Add(new DisciplineCategory()
        {
            DdisciplineCategoryId = 6,
            Name = "康复医学科"
        });
        DisciplineCategoryCollection.Add(new DisciplineCategory()
        {
            DdisciplineCategoryId = 7,
            Name = "营养科"
        });
        DisciplineCategoryCollection.Add(new DisciplineCategory()
        {
            DdisciplineCategoryId = 8,
            Name = "传染病科"
        });
        DisciplineCategoryCollection.Add(new DisciplineCategory()
        {
            DdisciplineCategoryId = 9,
            Name = "肿瘤科"
        });
        DisciplineCategoryCollection.Add(new DisciplineCategory()
        {
            DdisciplineCategoryId = 10,
            Name = "口腔科学"
        });
    }
    /// <summary>
    /// A null category is ignored, so clearing the selection keeps the shown disciplines. Otherwise
    /// the old list is cleared in place and is replaced by a new collection only when the category
    /// has entries. For example, a category with two disciplines yields a new two-item list, and an
    /// empty one leaves the cleared list. Disciplines must not be null, because Count is read on
    /// it.
    /// </summary>
    public async Task DisciplineCategoryChange(DisciplineCategory disciplineCategory)
    {
        if (disciplineCategory is null)
        {
            return;
        }

        DisciplineCollection.Clear();
        if (disciplineCategory.Disciplines.Count>0)
        {
            DisciplineCollection = new BindableCollection<Discipline>(disciplineCategory.Disciplines);
        }

        // Awaiting a completed task only satisfies the async signature; the method finishes
        // synchronously.
        await Task.CompletedTask;
    }

  

 

    /// <summary>
    /// Closing triggers OnDeactivateAsync, and that is where the selection is reported.
    /// </summary>
    public async void ComfireDiscipline()
    {
        await TryCloseAsync();

    }

    /// <summary>
    /// Any non-null discipline enables the confirm button; null, as when the selection is cleared,
    /// disables it.
    /// </summary>
    public void ButtonStateChanged(Discipline obj)
    {
        if (obj == null)
        {
            ButtonIsEnable = false;
            return;
        }
        ButtonIsEnable = true;
    }
}
