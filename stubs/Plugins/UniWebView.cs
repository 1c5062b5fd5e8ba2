// Stand-in for the UniWebView plug-in (a web view over the game, not rebuilt): it records the page
// it is asked to show and prints it.
using System;
using UnityEngine;

public enum UniWebViewTransitionEdge { None, Top, Left, Bottom, Right }

public struct UniWebViewEdgeInsets
{
	public int top, left, bottom, right;
	public UniWebViewEdgeInsets(int top, int left, int bottom, int right) { this.top = top; this.left = left; this.bottom = bottom; this.right = right; }
}

public class UniWebView : MonoBehaviour
{
	public string url;
	public UniWebViewEdgeInsets insets;

	public void Load() => Debug.Log("[device] web view loads " + url);
	public void Show(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishAction = null) => finishAction?.Invoke();
	public void Hide(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishAction = null) => finishAction?.Invoke();
	public void Hide(string identifier, bool fade, UniWebViewTransitionEdge direction, float duration, Action finishAction) => finishAction?.Invoke();
}
