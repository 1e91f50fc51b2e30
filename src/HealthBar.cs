/*
 * Shows lives as a row of dots. At start every dot is hidden, then the dots are revealed one at a
 * time, and each dot's scale-in is started from the previous dot's completion handler. RemoveDot
 * hides dots from the end.
 */
using UnityEngine;

public class HealthBar : MonoBehaviour
{
	[SerializeField]
	private PackedSprite[] healthDots;
	
	private int currentLife;
	
	private int animIndex;
	
	public int CurrentLife 
	{
		get 
		{
			return currentLife;
		}
		set
		{
			currentLife = value;
		}
	}
	
	void Start () 
	{
		currentLife = healthDots.Length;
		
		for (int i = 0; i < currentLife; i++)
		{
			healthDots[i].gameObject.SetActive(false);		
		}
		
		DotsTransition();	
	}
	
	private void DotsTransition()
	{
		Transition dotAppear = Transition.T(iTween.ScaleFrom, healthDots[animIndex].gameObject, 
			iTween.Hash("scale", Vector3.zero, "time", 0.15f, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutBack));
		dotAppear.TransitionBegan += () => {
			healthDots[animIndex].gameObject.SetActive(true);
		};
		
		dotAppear.TransitionComplete += () => {
			// animIndex advances only after a dot finishes, so the next DotsTransition call
			// targets the next dot. With 3 dots it runs for indices 0, 1 and 2, then stops.
			animIndex++;
			
			if (healthDots.Length > animIndex) 
			{
				DotsTransition();		
			}
		};
		
		dotAppear.BeginTransition();
	}
	
	public void ChangeColor(Color color)
	{
		for (int i = 0; i < currentLife; i++)
		{
			healthDots[i].SetColor(color);
		}
	}	
	
	public void RemoveDot()
	{
		// Decrements first, so the hidden dot is the last one still counted: from 3 lives it hides
		// index 2.
		currentLife--;
		
		Debug.Log("Current Life: " + currentLife);
		
		healthDots[currentLife].renderer.enabled = false;
	}
}
