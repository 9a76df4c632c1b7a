using UnityEngine;
using thelab.mvc;

/// <summary>
/// Empty view type that fills the view slot of TeldefenApp's model-view-controller triple.
/// </summary>
public class ViewTeldefen : View<TeldefenApp>
{
}
