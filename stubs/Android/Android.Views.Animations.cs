// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
namespace Android.Views.Animations
{
    /// <summary>An animation resource; nothing is drawn here, so it does not run.</summary>
    public class Animation : Java.Lang.Object
    {
        readonly int id;

        internal Animation(int id)
        {
            this.id = id;
        }
    }

    public static class AnimationUtils
    {
        /// <summary>The animation of the resource id; a missing resource throws, as on Android.</summary>
        public static Animation LoadAnimation(Android.Content.Context context, int id)
        {
            using (System.IO.Stream stream = Android.Content.Res.Resources.Open(id))
            {
                if (stream == null)
                {
                    throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
                }
            }
            return new Animation(id);
        }
    }
}
