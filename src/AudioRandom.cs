/*
 * Plays one randomly picked audio source from the list when the object starts, unless a game
 * exists with effect sounds turned off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AudioRandom : MonoBehaviour 
{
	public List<AudioSource> 	audioSources = new List<AudioSource>();
	
	private void Start()
	{
		if(audioSources.Count == 0){
			return;
		}
		
		System.Random rnd = new System.Random();
		int choiceIndex = rnd.Next(audioSources.Count);
		
		GameIF game = GameIF.GetGame();
		if(game && !game.FXSoundOn){
			return;
		}
		
		if(audioSources[choiceIndex] != null && (!game || game.FXSoundOn)){
			audioSources[choiceIndex].Play();
		}
	}
}
