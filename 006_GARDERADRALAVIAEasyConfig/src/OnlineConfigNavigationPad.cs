using GARDERA.DRALAVIA.ParameterModel.ChangeableParams;
using GARDERA.ZENRIREX.Framework;
using GARDERA.ZENRIREX.Framework.Addin;
using GARDERA.ZENRIREX.Framework.Presentation;
using ExtensionService;
using System.Windows;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Carries no members of its own; all behaviour comes from AbstractPadContent.
    /// </summary>
    public class OnlineConfigNavigationPad : AbstractPadContent
    {
    }
}
