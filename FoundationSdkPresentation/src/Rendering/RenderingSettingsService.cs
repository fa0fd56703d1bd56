/*
 * At initialization, reads an optional animation frame-rate quirk and, only when it has a value,
 * makes it the default DesiredFrameRate for Timeline-based animations.
 */
using System.Windows;
using System.Windows.Media.Animation;
using Foundation.Common.Debugging;
using Foundation.Composition;

namespace Foundation.Sdk.Presentation.Rendering
{
    internal class RenderingSettingsService : IContainerScopeService
    {
        public void Initialize()
        {
            var animationDesiredFramerate = Quirks.Instance.Get<int?>(Quirks.Key.AnimationDesiredFramerate).Value;

            if(animationDesiredFramerate.HasValue is true)
            {
                // Overriding metadata on Timeline changes the default for timelines that set no
                // frame rate themselves.
                Timeline.DesiredFrameRateProperty.OverrideMetadata(
                    typeof(Timeline),
                    new FrameworkPropertyMetadata{DefaultValue = animationDesiredFramerate.Value});
            }
        }
    }
}
