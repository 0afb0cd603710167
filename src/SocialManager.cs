/// <summary>
/// Provides the shared base for social sharing, whose virtual Share, Update and LogIn do nothing
/// and whose IsLoggedIn reports true until a subclass overrides them. Subclasses drive a sharing
/// progress indicator in order: create it on the stage transition layer, fade it in, then fade it
/// out and drop it.
/// </summary>
public class SocialManager : FNode
{
  static private SocialManager _instance ;
	
	protected bool                      _areSocialFeaturesAvailable;
	protected SocialManagerStates       _state;
  protected float                     _progress;
  protected string                    _text;
  protected string                    _url;
  protected SharingProgressIndicator  _progressIndicator;
  protected SocialManagerMode         _mode;
  protected string                    _screenshotName;


  // Public

  public SocialManager()
  {
    _areSocialFeaturesAvailable = true;
  }


  public virtual void Share(string text, string screenshotName, SocialManagerMode mode)
  {}
	

  public virtual void Update(float time)
  {}


  public virtual bool IsLoggedIn()
  {
    return true;
  }


  public virtual void LogIn()
  {}


  // Protected

  protected void CreateProgressIndicator()
  {
    _progressIndicator = new SharingProgressIndicator();
    SwingGameMain.stageTransition.AddChild(_progressIndicator);
  }

  protected void ShowProgressIndicator()
  {
    // Needs CreateProgressIndicator first; fades alpha to 1 over 0.3 seconds.
    Go.to(_progressIndicator, 0.3f, new TweenConfig().floatProp("alpha", 1.0f));
  }

  protected void HideProgressIndicator()
  {
    Go.to(_progressIndicator, 0.3f, new TweenConfig().floatProp("alpha", 0.0f).removeWhenComplete());
    // Cleared at once while the tween still fades and removes the node, so showing again needs a
    // new CreateProgressIndicator.
    _progressIndicator = null;
  }

  // Getters/Setters
  public bool                 areSocialFeaturesAvailable
  {
    get {
      return _areSocialFeaturesAvailable;
    }
  }

  public SocialManagerStates  state
  {
    get {
      return _state;
    }
  }

  public static SocialManager instance 
  {
    get {
      if(_instance == null) {
        // Built on first access; every caller then shares this Android subclass.
        _instance = new SocialManager_Android();
      }
      return _instance;
    }
  }
}
