using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Zenlaria.Lms.App.LoanApplication.UI.Core;

namespace Zenlaria.Lms.App.LoanApplication.UI.Pages
{
    [Route("/h/{token}")]
    public partial class Handoff
    {
        [Parameter] public string Token { get; set; }
        [Inject] HandoffService HandoffService { get; set; }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            if (firstRender)
            {
                await HandoffService.Handoff(Token, CancellationToken.None);
            }
        }

    }
}
