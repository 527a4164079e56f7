namespace Brirolin.Droid.Views
{
    /// <summary>
    /// Base of the full-screen steps (onboarding, login, register, pairing, account). Each step
    /// reports its screen name to analytics when it starts; a null name reports nothing.
    /// </summary>
    public abstract class BaseFullScreenFragment : BaseFragment
    {
        public virtual string GetScreenName()
        {
            return null;
        }

        public override void OnStart()
        {
            base.OnStart();
            var screenName = GetScreenName();
            if (screenName != null)
            {
                Analytics?.SetScreenName(screenName);
            }
        }
    }
}
