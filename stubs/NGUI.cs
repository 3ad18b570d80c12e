// Stand-in for the NGUI widgets the scripts use (UISprite, UILabel, UIButton): plain holders of the
// values the scripts set. NGUI's OnClick is sent by the host.
using UnityEngine;

public class UISprite : Component {
	public string spriteName;
	public float fillAmount;
}

public class UILabel : Component {
	public string text;
}

public class UIButton : Component {
	public string normalSprite, hoverSprite, pressedSprite;
}
