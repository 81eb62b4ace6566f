/*
 * Carrot pickup for the CarrotHunt rules. On start during play it plays a spawn sound, then queues
 * the looping idle animation after the spawn animation. On the server, a rabbit touching an
 * untaken carrot during play captures it. Capture checks achievements, credits the taker and plays
 * a sound. In an online game it also sends a capture message, then removes the carrot from the
 * rules' list and the world. During warmup the model and halo blink.
 */
using System.Collections.Generic;
using UnityEngine;

public class Carrot : PhysicCellEntity 
{
	public int 			carrotId;
	public AudioSource	audioCarrotSpawn;
	
	public GameObject 	carrotModel;
	public GameObject 	carrotHalo;
	public bool			isTaken;
	
	public CarrotHunt	rules;
	
	private bool blinkOn = false;
	private float blinkTimeRemaining;
	private float blinkDuration = 0.4f;
	
	/// <summary>
	/// Rules must be set before Start and Update run, since both read rules.game without a null
	/// check.
	/// </summary>
	public void Initalize(CarrotHunt rules, CellWorld _world, Vector2 _pos)
	{
		this.rules = rules;
		base.Initalize(_world, _pos);
	}
		
	public void Start() 
	{
		if(rules.game.phase == ActualGame.GamePhase.Playing && audioCarrotSpawn && rules.game.FXSoundOn){
			audioCarrotSpawn.Play();
		}
		if(carrotModel && carrotModel.animation){
			carrotModel.animation["CARROT_SPAWN"].wrapMode = WrapMode.Once;
			carrotModel.animation["CARROT_IDLE"].wrapMode = WrapMode.Loop;
			carrotModel.animation.CrossFade("CARROT_SPAWN");
			carrotModel.animation.CrossFadeQueued("CARROT_IDLE");
		}
	}
	
	public void CaptureCarrot(Player taker)
	{		
		if(Achievements.CaptureAchievements(rules.game, taker)){
			Achievements.DisplayAchievements();
		}

		// Setting this first makes OnCollision ignore the carrot on later frames until it is
		// destroyed.
		isTaken = true;
		taker.CaptureCarrot(this);
		if(taker.rabbit && taker.rabbit.audioCarrotCapture && rules.game.FXSoundOn){
			taker.rabbit.audioCarrotCapture.Play();
		}
		
		
		// WARNING : we could use message pool here, but as it doesn't happen
		// regularly we'll keep it simple this way, at least for now.
		if(((ActualGame)world.game).isServer && ((ActualGame)world.game).onlineGame){
			Messenger.GetMessenger().SendCaptureCarrot(taker.playerID, carrotId);
		}
		RemoveFromScene();
	}
	
	public override void OnCollision(CellEntity collider)
	{
		// Only the server decides captures; clients apply them through
		// ReceiveCarrotTakenFromServer.
		if(collider is Rabbit && ((ActualGame)world.game).isServer){
			if(rules.game.phase == ActualGame.GamePhase.Playing && isTaken == false){
				CaptureCarrot(((Rabbit)collider).player);
			}else{
				return;
			}
		}
	}
	
	public override void RemoveFromScene()
	{
		// Leaves the rules' list before the base removes it from the world and destroys the
		// object.
		rules.carrotList.Remove(this);
		base.RemoveFromScene();
	}
	
	public new void Update()
	{
		base.Update();
		if(rules.game.phase == ActualGame.GamePhase.Warmup){
				
				
			blinkTimeRemaining -= Time.deltaTime;
			if(blinkTimeRemaining < 0) {
				blinkOn = !blinkOn;
				// Adding the duration keeps the overshoot: 0.05 s left and a 0.1 s frame gives
				// -0.05, so the next toggle comes after 0.35 s.
				blinkTimeRemaining += blinkDuration; // more accurate timing
				
				if(carrotModel) {
					carrotModel.active = blinkOn;
				}
				if(carrotHalo) {
					carrotHalo.active = blinkOn;
				}
				if(carrotModel && blinkOn && carrotModel.animation) {
					carrotModel.animation.CrossFade("CARROT_IDLE");
				}
			}
		}else{
			// On leaving Warmup, show the model again if the last blink left it hidden.
			if(carrotModel && !carrotModel.active){
				carrotModel.active = true;
				carrotModel.animation.CrossFade("CARROT_IDLE");
			}
			if(carrotHalo) {
				carrotHalo.active = true;
			}
		}
	}
	
	public void ReceiveDataFromServer(Vector3 position, Vector3 speed, float timestamp)
	{
	}
	
	public void ReceiveCarrotTakenFromServer(int playerId)
	{
		Player p = ((ActualGame)world.game).GetPlayer(playerId);
		if(p) {
			CaptureCarrot(p);
		}else{
			FlurryAgent.LogError("Player " + playerId + " does not exist");
		}
	}
}
