/*
 * Holds a status effect's type, duration and intensity along with a countdown Counter, which is
 * rerolled at construction and on each Reset.
 */
using UnityEngine;
using System;

public class StatusEffect
{
	public StatusTypes Type { get; private set; }
	public int Duration { get; private set; }
	public int Intensity { get; private set; }
	public int Counter { get; private set; }


	//constructor
	public StatusEffect(StatusTypes in_type, int in_duration, int in_intensity)
	{
		Initialize(in_type, in_duration, in_intensity);
	}
	
	//no intensity in constructor
	public StatusEffect(StatusTypes in_type, int in_duration)
	{
		Initialize(in_type, in_duration, 0);
	}
	
	void Initialize(StatusTypes in_type, int in_duration, int in_intensity)
	{
		Type = in_type;
		Duration = in_duration;
		Intensity = in_intensity;
		Reset();
	}

	//decrement Counter
	public void Decrement()
	{
		// There is no lower bound, so Counter can go below zero.
		Counter -= 1;
	}

	//reset Counter based on duration
	public void Reset()
	{
		// Integer Random.Range excludes the maximum, so Counter falls between 1 and Duration: a
		// Duration of 3 gives 1, 2 or 3.
		Counter = UnityEngine.Random.Range(1, Duration + 1);
	}

	//set intensity 
	public void SetIntensity(int in_intensity)
	{
		Intensity = in_intensity;
	}
}
