/*
 * Keeps named float scores in PlayerPrefs and reads a missing key as 0. A score is written in one
 * of three ways: always, only when it beats the stored value, or, for additive pairs, added to the
 * stored value.
 */
using UnityEngine;

public class PersistentHighScore
{
	public static float GetScore(string scoreName)
	{
		// Because a missing key reads as 0, a negative score never beats an unset entry, so the
		// high-score path never stores it.
		float result = 0f;
		if(PlayerPrefs.HasKey(scoreName))
		{
			result = PlayerPrefs.GetFloat(scoreName);
		}
		
		return result;
	}
	
	public static void SetScore(ScorePair score)
	{
		SetScore(score.scoreName, score.scoreNumber);
	}
	
	public static void SetScore(string scoreName, float score)
	{
		PlayerPrefs.SetFloat(scoreName, score);
	}
	
	public static bool SetScoreReturnHigh(ScorePair score)
	{
		return SetScoreReturnHigh(score.scoreName, score.scoreNumber);
	}
	
	public static bool SetScoreReturnHigh(string scoreName, float score)
	{
		bool isNewHigh = IsScoreLarger(scoreName, score);		
		if(isNewHigh)
		{
			SetScore(scoreName, score);
		}
		
		return isNewHigh;
	}
	
	public static void SetScores(params ScorePair[] scores)
	{
		foreach(ScorePair score in scores)
		{
			if(score.additive)
			{
				// Additive pairs add to the stored value: a stored 5 plus 3 writes 8 even if that
				// is not a new high.
				SetScore(score.scoreName, score.scoreNumber + GetScore(score.scoreName));
			}
			else if(IsScoreLarger(score))
			{
				SetScoreReturnHigh(score);
			}
		}
	}
	
	public static bool IsScoreLarger(ScorePair pair)
	{
		return IsScoreLarger(pair.scoreName, pair.scoreNumber);
	}
	
	public static bool IsScoreLarger(string name, float score)
	{
		// The comparison is strict, so a score equal to the stored one is not larger and a tie is
		// not written.
		if(GetScore(name) < score)
		{
			return true;
		}
		
		return false;
	}
}
