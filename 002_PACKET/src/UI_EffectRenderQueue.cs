/*
 * Draws the renderers under this object just above an NGUI widget by setting every material's
 * renderQueue to the widget draw call's finalRenderQueue plus addDepth, for example 3000 + 1 =
 * 3001. Update keeps retrying each frame until the draw call exists. Optional polling every 0.1 s
 * reapplies the value when the draw call's renderQueue differs from the last one seen.
 */
using UnityEngine;

public class UI_EffectRenderQueue : MonoBehaviour {
	
	public	UIWidget targetWidget;
	public	int	addDepth	=	1;
	
	private bool _isFinish;
	private int  _retryCount;
	public	bool refreshInUpdate;
	private float _refreshDelay = 0.1f;
	private float _refreshRemainTime;
	private int	_lastRenderQueue = -1;
	
	// Update is called once per frame
	void Update () {
		if (!_isFinish) RefreshRenderQueue();

		if (refreshInUpdate && targetWidget != null && targetWidget.drawCall != null) 
		{
			_refreshRemainTime -= Time.deltaTime;
			if(_refreshRemainTime < 0.0f)
			{
				if(_lastRenderQueue != targetWidget.drawCall.renderQueue)
				{
					RefreshRenderQueue();
					_lastRenderQueue = targetWidget.drawCall.renderQueue;
				}
				_refreshRemainTime = _refreshDelay;
			}
		}
	}
	
	public void Reset ()
	{
		_isFinish = false;
		_retryCount = 0;
	}
	
	private void RefreshRenderQueue ()
	{
		if (targetWidget == null) return;
		
		if (targetWidget.drawCall == null)
		{
			++_retryCount;
			// Gives up after the sixth frame without a draw call; Reset re-arms the attempt.
			if (5 < _retryCount) _isFinish = true;
			return;
		}
		
		RefreshRenderQueueChild (transform);
		
		_isFinish = true;
	}
	
	private void RefreshRenderQueueChild (Transform form)
	{
		Renderer[] objectRenderers = form.GetComponentsInChildren <Renderer>(true);

		if ( objectRenderers == null ) return;

		int	destQueue = targetWidget.drawCall.finalRenderQueue + addDepth;
		
		for ( int i=0; i<objectRenderers.Length; ++i )
		{
			for( int j=0; j<objectRenderers[i].materials.Length; ++j )
			{
				objectRenderers[i].materials[j].renderQueue = destQueue;
			}
		}
	}
}
