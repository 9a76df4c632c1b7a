using thelab.mvc;

/// <summary>
/// Application root binding ModelTeldefen, ViewTeldefen and ControllerTeldefen; controllers reach it through
/// app.
/// </summary>
public class TeldefenApp : BaseApplication<ModelTeldefen, ViewTeldefen, ControllerTeldefen>
{
	
}
