/*
 * Draws one page marker per banner. Setting markerCount destroys the old markers and creates value
 * new ones, and a count of zero or less leaves none. The marker at the stored selected index is
 * lit. Setting selectedMarker relights the existing markers without rebuilding them.
 */
using UnityEngine;

public class BannerWidget : MonoBehaviour 
{
	public BannerWidgetMarker markerPrefab;
	BannerWidgetMarker[] markers;
	int m_selectedMarker;

	public int markerCount 
	{
		set 
		{
			if (markers != null) {
				for(int i = 0; i < markers.Length; i++) 
					if (markers[i]) Destroy (markers[i].gameObject);
			}
			if (value > 0) 
			{
				markers = new BannerWidgetMarker[value];
				for(int i = 0; i < value; i++) 
				{
					markers[i] = Instantiate(markerPrefab);
					markers[i].transform.SetParent(transform, false);
					if (i == m_selectedMarker) markers[i].TurnOn();
					else markers[i].TurnOff();
				}
			}
		}
	}

	public int selectedMarker 
	{
		get{ return m_selectedMarker; }
		set 
		{
			m_selectedMarker = value;
			for(int i = 0; i < markers.Length; i++) 
			{
				if (i == m_selectedMarker) markers[i].TurnOn();
				else markers[i].TurnOff();
			}
		}
	}
}
