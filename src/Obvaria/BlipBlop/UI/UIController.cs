/*
 * Project UI controller built on the generic SollaVik base.
 */
namespace Obvaria.BlipBlop.UI
{
    public class UIController : SollaVik.UI.UIController<UIController>
    {

    }
}
