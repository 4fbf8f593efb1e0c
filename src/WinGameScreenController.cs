/*
 * Runs the win screen: Setup stores the star count and shows the level number, then Start plays
 * "ScaleIn" on that many stars, 0.6 s apart. Setup must run before Start; otherwise the count is
 * still 0 and no star animates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WinGameScreenController : MonoBehaviour 
{
    [SerializeField]
    private GameObject[] _stars;
    [SerializeField]
    private Text _levelText;

    private int _starsCount;

	void Start () 
	{
        StartCoroutine(StartAnimations(_starsCount));
    }
    
    IEnumerator StartAnimations(int starsScored)
    {
        int starsAnimated = 0;
        // starsScored must not exceed the length of _stars, which is indexed from 0.
        while (starsAnimated < starsScored){
            Animator anim = _stars[starsAnimated].GetComponentInChildren<Animator>();
            anim.Play("ScaleIn");
            starsAnimated++;
            yield return new WaitForSeconds(0.6f);
        }
    }

    public void Setup(int starsCount, int levelNumber)
    {
        _starsCount         = starsCount;
        _levelText.text     = levelNumber.ToString();
    }
}
