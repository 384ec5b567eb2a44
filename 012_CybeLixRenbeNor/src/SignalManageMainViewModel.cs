/*
 * Conducts the signal-management screens with one active child at a time, filling its items from
 * the injected modules in Index order; when activated it first activates the authorization screen,
 * if one is among the items, then runs the base activation.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 信号管理模块
    /// </summary>
    public class SignalManageMainViewModel : Conductor<Screen>.Collection.OneActive
    {
        public SignalManageMainViewModel(IEnumerable<BaseSignalManageModule> items)
        {
            // Sorted ascending by Index; modules with equal Index keep their injected order.
            Items.AddRange(items.OrderBy(d => d.Index));
        }

        protected async override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            var firstItem = Items.OfType<AuthorizationManageViewModel>().FirstOrDefault();
            // With no authorization screen present, no child is activated here.
            if (firstItem != null)
            {
                await ActivateItemAsync(firstItem);
            }
            await base.OnActivateAsync(cancellationToken);
        }
    }
}
