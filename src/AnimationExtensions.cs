/*
 * Adds a coroutine form of Play to Animation. When time scale is to be ignored, it steps the clip
 * by hand with real elapsed time, so it keeps moving while Time.timeScale is zero. Each frame it
 * measures the real delta, advances progress, sets the normalized time and samples the pose, then
 * waits for the end of the frame.
 */
using UnityEngine;
using System.Collections;
using System;

public static class AnimationExtensions
{
	public static IEnumerator Play(this Animation animation, string clipName, bool useTimeScale, Action onComplete)
	{
        if (useTimeScale == false)
        {
            AnimationState _currentState = animation[clipName];
            bool isPlaying = true;
            float _startTime = 0.0f;
            float _progressTime = 0.0f;
            float _timeAtLastFrame = 0.0f;
            float _timeAtCurrentFrame = 0.0f;
            float deltaTime = 0.0f;

            animation.Play(clipName);
            _timeAtLastFrame = Time.realtimeSinceStartup;

            while (isPlaying)
            {
                _timeAtCurrentFrame = Time.realtimeSinceStartup;
                deltaTime = _timeAtCurrentFrame - _timeAtLastFrame;
                _timeAtLastFrame = _timeAtCurrentFrame;

                _progressTime += deltaTime;
                // Normalized time is progress over clip length: 0.5 s into a 2 s clip gives 0.25.
                _currentState.normalizedTime = _progressTime / _currentState.length;
                animation.Sample();

                // Only non-looping clips end here; a looping one restarts at zero and drops the
                // overshoot.
                if (_progressTime > _currentState.length)
                {
                    if (_currentState.wrapMode != WrapMode.Loop)
                    {
                        isPlaying = false;
                    }
                    else
                    {
                        _progressTime = 0.0f;
                    }
                }

                yield return new WaitForEndOfFrame();
            }

            // Waits one more frame before the callback.
            yield return null;

            if (onComplete != null)
            {
                onComplete();
            }

        }else{
            // Scaled playback returns at once, so this branch never invokes onComplete.
            animation.Play(clipName);
        }
    }
}
