using UnityEngine;

/// <summary>
/// The rules of a game mode: its options, its players and what each phase does.
/// </summary>
public abstract class GameRules
{
	public ActualGame game;

	public GameRules(ActualGame game)
	{
		this.game = game;
	}

	public virtual void LoadGame() { }
	public virtual void StartGame() { }
	public virtual void SetupAIPlayers() { }
	public virtual void QuitGame() { }
	public virtual void PauseGame(float dt) { }

	public virtual void OnWaitingStart() { }
	public virtual void OnWaitingUpdate() { }
	public virtual void OnWaitingOver() { }
	public virtual bool IsWaitingOver() { return false; }
	public virtual void OnWarmupStart() { }
	public virtual void OnWarmupUpdate() { }
	public virtual void OnWarmupOver() { }
	public virtual bool IsWarmupOver() { return false; }
	public virtual void OnPlayStart() { }
	public virtual void OnPlayUpdate() { }
	public virtual void OnPlayOver() { }
	public virtual bool IsPlayOver() { return false; }
	public virtual void OnLastActionStart() { }
	public virtual void OnLastActionUpdate() { }
	public virtual void OnLastActionOver() { }
	public virtual bool IsLastActionOver() { return false; }
	public virtual void OnScoreBoardOver() { }

	public virtual Player GetWinner() { return null; }
	public virtual void SetTimeParameters(int timeLimit, float remainingTime) { }
	public virtual int GetTimeLimitInMinutes() { return 0; }
}
