/*
 * Draws a front texture whose width is current/total of the full width, plus a trailing texture
 * that eases toward it each frame. Awake reads the full width once from the front texture's inset.
 * Setup stores values without resizing, while Add, Decrease and Set clamp and resize.
 */
using UnityEngine;

public class Bar : MonoBehaviour 
{
	public GUITexture _bar;
	public GUITexture _barPost;
	public GUITexture _barBG;
	
	public GUIText _showCurrentValue;
	public Color _numberColor;
	
	private float _width;
	private float _current, _total;
	private bool _updateNumberValue;

	public void Awake()
	{
		_width = _bar.pixelInset.width;

		// Unity's bool conversion is true only for an assigned, undestroyed text; without one, no
		// label is ever written.
		if((bool)_showCurrentValue)
		{
			_updateNumberValue = true;
		}
		else
		{
			_updateNumberValue = false;
		}

		this.Setup(100, 100);
	}
	
	public void Setup(float current, float total)
	{
		_current = current;
		_total = total;

		if(_updateNumberValue)
		{
			_showCurrentValue.text = "" + Mathf.Ceil(_current);
		}
	}

	public void Add(float amount)
	{
		_current += amount;
		_current = Mathf.Min(_current, _total);
		
		_bar.pixelInset = ChangeWidth(_bar.pixelInset, _current/_total * _width);

		if(_updateNumberValue)
		{
			_showCurrentValue.text = "" + Mathf.Ceil(_current);
		}
	}
	
	public void Decrease(float amount)
	{
		_current -= amount;
		_current = Mathf.Max(_current, 0);
		
		_bar.pixelInset = ChangeWidth(_bar.pixelInset, _current/_total * _width);

		if(_updateNumberValue)
		{
			_showCurrentValue.text = "" + Mathf.Ceil(_current);
		}
	}
	
	public void Set(float val)
	{
		_current = Mathf.Min(val, _total);
		_current = Mathf.Max(_current, 0);
	
		_bar.pixelInset = ChangeWidth(_bar.pixelInset, _current/_total * _width);
		
		if(_updateNumberValue)
		{
			_showCurrentValue.text = "" + Mathf.Ceil(_current);
		}
	}
	
	public void Update()
	{
		// Each frame the trailing bar closes 1.8 × deltaTime of its gap to the front bar, about 3%
		// at 60 fps.
		_barPost.pixelInset = ChangeWidth(_barPost.pixelInset, Mathf.Lerp(_barPost.pixelInset.width, _bar.pixelInset.width, Time.deltaTime * 1.8f));

		//Lo vuelvo del tamaño original
		float widthFirstBar = _barPost.pixelInset.width / _width;
		float widthSecondBar = _bar.pixelInset.width / _width;
		// Snaps once the gap is at most 0.5% of full width, or 1 px on a 200 px bar. The test also
		// passes whenever the front bar is wider, so gains jump at once and only losses are eased.
		if(widthFirstBar - widthSecondBar <= 0.005f )
		{
			_barPost.pixelInset = ChangeWidth(_barPost.pixelInset, _bar.pixelInset.width);
		}
		
	}
	
	private Rect ChangeWidth(Rect original, float widthValue)
	{
	    Rect newf = original;
	    newf.width = widthValue;
		
	    return newf;
	}
}
