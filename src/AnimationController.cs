/*
 * Drives a Spine skeleton across four tracks: 0 for the body, 1 for the face, 2 for the hands and
 * 3 for an additive layer. Movement, LieToBed and LeaveBed choose the asset for each track, and
 * SetFaceEmotion and SetHandAction handle tracks 1 and 2. All of them go through SetAnimation. It
 * remembers the last asset per track in the InCode fields and restarts a track only when its asset
 * changes, so the public methods can be called every frame without resetting loops.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

public class AnimationController : MonoBehaviour
{
    #region InInspector

    [SerializeField] private SkeletonAnimation _skeletonAnimation;

    [SerializeField] private AnimationReferenceAsset _idle, _walk, _run, _win;
    [Header("Bed")]
    [SerializeField] private AnimationReferenceAsset _inBedIdle;
    [Header("Head Emotions")]
    [SerializeField] private AnimationReferenceAsset _first, _second, _third, _forth;
    [Header("Hands")]
    [SerializeField] private AnimationReferenceAsset _idleHandInBed;
    [SerializeField] private AnimationReferenceAsset _leftHand, _rightHand;
    [Header("Additive")]
    [SerializeField] private AnimationReferenceAsset _additiveAnimInBed;

    #endregion
    #region InCode

    /// <summary>
    /// These hold the last asset sent to each track by SetAnimation. They are null until a track is
    /// first set and are compared by reference to skip repeated requests.
    /// </summary>
    private AnimationReferenceAsset _faceEmotion;
    private AnimationReferenceAsset _handAction;
    private AnimationReferenceAsset _currentAnim;
    private AnimationReferenceAsset _additiveAnim;

    #endregion

    #region Public

    /// <summary>
    ///  Play animation while player moving
    /// </summary>
    /// <param name="delta">Vector2 for anim flip calculation</param>
    /// <param name="scale">Forced scale from speed decrease</param>
    /// <param name="isRun">Should play run animation</param>
    public void Movement(Vector2 delta, float scale, bool isRun = false)
    {
        // A zero delta returns before the flip below, so the skeleton keeps the facing of its last
        // move.
        if(delta == Vector2.zero)
        {
            SetAnimation(_idle, 0, true);
            SetAnimation(_idle, 1, true);
            SetAnimation(_idle, 2, true);
            // Track 3 is switched only when it already holds an asset, so an additive layer that
            // was never started stays empty.
            if (_additiveAnim)
                SetAnimation(_idle, 3, true); 
            
            return;
        }

        // Only a positive x mirrors the skeleton. For example, scale 0.8 and delta (1, 0) give
        // (-0.8, 0.8, 0.8), while purely vertical motion uses the unmirrored scale.
        if (delta.x > 0)
        {
            _skeletonAnimation.gameObject.transform.localScale = new Vector3(-scale, scale, scale);
        }
        else
        {
            _skeletonAnimation.gameObject.transform.localScale = Vector3.one * scale;
        }

        if (!isRun)
        {
            SetAnimation(_walk, 0, true);
            SetAnimation(_walk, 1, true);
            SetAnimation(_walk, 2, true);
            if (_additiveAnim)
                SetAnimation(_walk, 3, true);
        }
        else
        {
            SetAnimation(_run, 0, true);
            SetAnimation(_run, 1, true);
            SetAnimation(_run, 2, true);
            if (_additiveAnim)
                SetAnimation(_run, 3, true);
        }
    }

    public void AnimationTimeScale(float scale)
    {
        // Scales playback of every track at once, on top of the TimeScale of 1 that each entry
        // gets in SetAnimation.
        _skeletonAnimation.timeScale = scale;
    }

    public void LieToBed(int faceEmotion, int handAction)
    {
        SetAnimation(_inBedIdle, 0, true);
        SetFaceEmotion(faceEmotion);
        SetHandAction(handAction);
        if(_additiveAnimInBed)
            SetAnimation(_additiveAnimInBed, 3, true);

        // Resets to the unmirrored scale from PlayerController, which drops any flip left by
        // Movement.
        _skeletonAnimation.gameObject.transform.localScale = Vector3.one * PlayerController.Instance.PlayerScale();
    }

    public void LeaveBed()
    {
        SetAnimation(_idle, 0, true);
        SetFaceEmotion(0);
        SetHandAction(0);
        if (_additiveAnimInBed)
            SetAnimation(_idle, 3, true);

    }

    public void SetFaceEmotion(int faceEmotion)
    {
        SetAnimation(_currentAnim, 0, true);
        switch (faceEmotion)
        {
            // Code 0 puts _idleHandInBed on the face track when it is assigned. Codes outside 0 to
            // 4 leave track 1 as it is.
            case 0:
                if (_idleHandInBed)
                {
                    SetAnimation(_idleHandInBed, 1, true);
                    break;
                }
                SetAnimation(_idle, 1, true);
                break;
            case 1:
                SetAnimation(_first, 1, true);
                break;
            case 2:
                SetAnimation(_second, 1, true);
                break;
            case 3:
                SetAnimation(_third, 1, true);
                break;
            case 4:
                SetAnimation(_forth, 1, true);
                break;
        }
    }

    public void SetHandAction(int handAction)
    {
        SetAnimation(_currentAnim, 0, true);
        switch (handAction)
        {
            // When no in-bed hand idle is assigned, code 0 falls back to the body animation
            // already on track 0. Codes other than 0, 1 and 2 leave track 2 unchanged.
            case 0:
                if (!_idleHandInBed)
                {
                    SetAnimation(_currentAnim, 2, true);
                    break;
                }
                SetAnimation(_idleHandInBed, 2, true);
                break;
            case 1:
                SetAnimation(_rightHand, 2, true);
                break;
            case 2:
                SetAnimation(_leftHand, 2, true);
                break;
        }
    }

    #endregion
    #region Private

    private void SetAnimation(AnimationReferenceAsset animation, int animID, bool loop, float timeScale = 1f)
    {
        // Each case compares the asset against its own cache field, sets the TimeScale on the
        // returned Spine track entry, and then updates the cache. An animID outside 0 to 3 does
        // nothing.
        switch (animID)
        {
            case 0:
                if (_currentAnim != animation)
                {
                    _skeletonAnimation.AnimationState.SetAnimation(animID, animation, loop).TimeScale = timeScale;
                    _currentAnim = animation;
                }
                break;
            case 1:
                if (_faceEmotion != animation)
                {
                    _skeletonAnimation.AnimationState.SetAnimation(animID, animation, loop).TimeScale = timeScale;
                    _faceEmotion = animation;
                }
                break;
            case 2:
                if (_handAction != animation)
                {
                    _skeletonAnimation.AnimationState.SetAnimation(animID, animation, loop).TimeScale = timeScale;
                    _handAction = animation;
                }
                break;
            case 3:
                if (_additiveAnim != animation)
                {
                    _skeletonAnimation.AnimationState.SetAnimation(animID, animation, loop).TimeScale = timeScale;
                    _additiveAnim = animation;
                }
                break;
        }
    }

    #endregion
}
