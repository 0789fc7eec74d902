namespace PopArtLibrary
{
	/// <summary>
	/// The transitions Transition draws. FADE is the cross-fade of Transition's default branch.
	/// The upper-case names of AnimationWizardForm are the same transitions as its icons show.
	/// </summary>
	public enum TransitionEffect
	{
		FADE, LStripes, RStripes, TStripes, BStripes, DStripes, VLine, HLine, Box, Cross, Corner,
		SlideLeft, SlideRight, SlideTop, SlideBottom, PushLeft, PushRight, PushTop, PushBottom, HStretch, VStretch,
		Left, Right, Up, Down, LeftUp, RightUp, RightDown, Center, Others, LeftUpEdge, SlideDown, SlideUp, N2L, R2N, U2D, D2U,

		EDGE_RSTRIPE = LStripes, EDGE_LSTRIPE = RStripes, EDGE_BSTRIPE = TStripes, EDGE_TSTRIPE = BStripes, EDGE_DSTRIPE = DStripes,
		EDGE_BLINDS = VLine, EDGE_VBLINDS = HLine, EDGE_BOX = Box, EDGE_CROSS = Cross, EDGE_CORNER = Corner,
		SLIDE_LEFT = SlideLeft, SLIDE_RIGHT = SlideRight, SLIDE_TOP = SlideTop, SLIDE_BOTTOM = SlideBottom,
		PUSH_LEFT = PushLeft, PUSH_RIGHT = PushRight, PUSH_TOP = PushTop, PUSH_BOTTOM = PushBottom,
		STRETCH_H = HStretch, STRETCH_V = VStretch
	}
}
