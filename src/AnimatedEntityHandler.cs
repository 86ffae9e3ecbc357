/*
 * Picks the sprite an animated character shows on each GetSprite call, chosen from its texture
 * list. Initialize must run first, because it sets a detailed or basic layout from the texture
 * count. GetSprite then classifies the character as shooting, moving or still and runs coroutines
 * that advance the frame counters. It takes a facing from the last shot angle or from the change
 * in rendered position, corrects that facing for map rotation in AdjustFacing, and looks up the
 * frame table. Outside code feeds it through shotAnimationCooldown, shotThisTick and
 * lastShotAngle.
 */
using System;
using System.Collections;
using UnityEngine;

//Animation for entities

internal class AnimatedEntityHandler : MonoBehaviour
{
    enum AnimationStyle
    {
        Detailed,
        Basic,
        Invalid
    }

    enum Direction
    {
        Up,
        Down,
        Left,
        Right
    }

    enum State
    {
        Moving,
        Shooting,
        Still
    }

    /// <summary>
    /// Entries are indices into ObjectDesc.Textures. STILL is picked by facing (0 side, 1 down, 2
    /// up), and the other tables are cycled with a step counter modulo their length. Detailed
    /// tables reach index 13 and basic ones index 4, hence the 14 and 5 texture thresholds in
    /// Initialize.
    /// </summary>
    static readonly int[] STILL = new int[] { 0, 4, 9};
    static readonly int[] MOVING_SIDE = new int[] { 0, 1 };
    static readonly int[] MOVING_DOWN = new int[] { 5, 6 };
    static readonly int[] MOVING_UP = new int[] { 10, 11 };
    static readonly int[] SHOOTING_SIDE = new int[] { 2, 3 };
    static readonly int[] SHOOTING_DOWN = new int[] { 7, 8 };
    static readonly int[] SHOOTING_UP = new int[] { 12, 13 };
    static readonly int[] BASIC_STILL = new int[1] { 0 };
    static readonly int[] BASIC_MOVING = new int[] { 1, 2 };
    static readonly int[] BASIC_SHOOTING = new int[] { 3, 4 };

    Character self;

    AnimationStyle type;

    /// <summary>
    /// Kept between calls, so a character that stops keeps its last facing.
    /// </summary>
    Direction facingBeforeZ;

    int shootStep, moveStep;

    /// <summary>
    /// Only compared with the current rendered position; any difference counts as moving.
    /// </summary>
    Position previousRender;

    //outside variables
    internal float shotAnimationCooldown;

    /// <summary>
    /// GetSprite clears this at the end of every call.
    /// </summary>
    internal bool shotThisTick;

    /// <summary>
    /// Read as radians in 0 to 2π, where 0 maps to Right and π/2 to Up.
    /// </summary>
    internal float lastShotAngle;

    Coroutine currentShootTimer, currentMoveTimer;

    internal void Initialize(Character self)
    {
        this.self = self;

        // Fewer than 5 textures cannot fill the basic tables, so GetSprite will always return the
        // first texture.
        if (self.ObjectDesc.Textures.Count < 5)
        {
            type = AnimationStyle.Invalid;
            Debug.LogWarning(self.Name + " has been loaded as an animation entity, but doesn't contain enough textures");
            return;
        }

        if (self.ObjectDesc.Textures.Count >= 14)
            type = AnimationStyle.Detailed;
        else
            type = AnimationStyle.Basic;
    }

    /// <summary>
    /// Waits before incrementing, so a new shooting animation holds step 0 for one full interval;
    /// 333 ms waits 0.333 s per step.
    /// </summary>
    IEnumerator ShootTimer(float waitTimeMS)
    {
        while (true)
        {
            yield return new WaitForSeconds(waitTimeMS * 0.001f);
            shootStep++;
        }
    }

    /// <summary>
    /// Increments before waiting, so movement jumps to its second frame as soon as it starts.
    /// </summary>
    IEnumerator MoveTimer(float waitTimeMS)
    {
        while (true)
        {
            moveStep++;
            yield return new WaitForSeconds(waitTimeMS * 0.001f);
        }
    }

    internal Sprite GetSprite()
    {
        if (type == AnimationStyle.Invalid)
            return self.ObjectDesc.Textures[0];

        // Counts down in milliseconds; while above 0 the character is shooting, which outranks
        // moving.
        shotAnimationCooldown -= Time.deltaTime * 1000;

        State animState = shotAnimationCooldown > 0 ? State.Shooting :
            !previousRender.Equals(self.RenderedPosition) ? State.Moving :
            State.Still;

        // && binds tighter than ||, so this resets when shooting ended with a timer still running,
        // or whenever a shot arrived this tick; in the second case the timer is restarted below,
        // replaying from the first frame.
        if (animState != State.Shooting && currentShootTimer != null || shotThisTick)
        {
            shootStep = 0;

            if (currentShootTimer != null)
            {
                StopCoroutine(currentShootTimer);
                currentShootTimer = null;
            }
        }

        if (animState != State.Moving && currentMoveTimer != null)
        {
            moveStep = 0;

            StopCoroutine(currentMoveTimer);
            currentMoveTimer = null;
        }

        //calculates direction to face before taking z-rotation into account
        if (animState == State.Shooting)
        {
            if (currentShootTimer == null)
            {
                float time = 333;

                //players have set time between bullets
                if (self is ServerPlayer p)
                    time = StatUtils.GetShootCooldown(p, p.Inventory[0]) * 0.5f;

                // With two frames per shooting table, half a player's shoot cooldown per step
                // makes one cycle last one cooldown.
                currentShootTimer = StartCoroutine(ShootTimer(time));
            }

            if (type == AnimationStyle.Detailed)
            {
                // Quarters centred on the axes; a boundary goes to the first branch that matches,
                // so exactly π/4 is Right and 3π/4 is Up, and an angle outside 0 to 2π keeps the
                // previous facing.
                if (lastShotAngle >= (7 * Mathf.PI) / 4 || (lastShotAngle >= 0 && lastShotAngle <= Mathf.PI / 4))
                    facingBeforeZ = Direction.Right;
                else if (lastShotAngle >= Mathf.PI / 4 && lastShotAngle <= (3 * Mathf.PI) / 4)
                    facingBeforeZ = Direction.Up;
                else if (lastShotAngle >= (3 * Mathf.PI) / 4 && lastShotAngle <= (5 * Mathf.PI) / 4)
                    facingBeforeZ = Direction.Left;
                else if (lastShotAngle >= (5 * Mathf.PI) / 4 && lastShotAngle <= (7 * Mathf.PI) / 4)
                    facingBeforeZ = Direction.Down;
            }
            else
            {
                // Basic sprites only face sideways: π/2 to 3π/2 inclusive is Left, anything else
                // Right.
                if (lastShotAngle >= Mathf.PI / 2 && lastShotAngle <= (3 * Mathf.PI) / 2)
                    facingBeforeZ = Direction.Left;
                else
                    facingBeforeZ = Direction.Right;
            }
        }
        else if (animState == State.Moving)
        {
            if (currentMoveTimer == null)
                currentMoveTimer = StartCoroutine(MoveTimer(333));

            if (type == AnimationStyle.Detailed)
            {
                // The axis with the larger change wins and ties go to vertical; a move of (-0.2,
                // 0.1) gives Left, (0.1, 0.1) gives Up.
                if (Math.Abs(previousRender.X - self.RenderedPosition.X) > Math.Abs(previousRender.Y - self.RenderedPosition.Y))
                    facingBeforeZ = self.RenderedPosition.X < previousRender.X ? Direction.Left : Direction.Right;
                else
                    facingBeforeZ = self.RenderedPosition.Y > previousRender.Y ? Direction.Up : Direction.Down;
            }
            else
                facingBeforeZ = self.RenderedPosition.X < previousRender.X ? Direction.Left : Direction.Right;
        }

        Direction facing = AdjustFacing();

        // Left mirrors the side frames, so one set of side textures serves both directions.
        self.SpriteChild.flipX = facing == Direction.Left;
        previousRender = self.RenderedPosition;
        shotThisTick = false;

        switch (type)
        {
            case AnimationStyle.Basic:
                switch (animState)
                {
                    case (State.Shooting):
                        return self.ObjectDesc.Textures[BASIC_SHOOTING[shootStep % BASIC_SHOOTING.Length]];
                    case State.Moving:
                        return self.ObjectDesc.Textures[BASIC_MOVING[moveStep % BASIC_MOVING.Length]];
                    case State.Still:
                        return self.ObjectDesc.Textures[BASIC_STILL[0]];
                }
                break;
            case AnimationStyle.Detailed:

                switch (facing)
                {
                    case Direction.Left:
                    case Direction.Right:
                        switch (animState)
                        {
                            case State.Shooting:
                                return self.ObjectDesc.Textures[SHOOTING_SIDE[shootStep % SHOOTING_SIDE.Length]];
                            case State.Moving:
                                return self.ObjectDesc.Textures[MOVING_SIDE[moveStep % MOVING_SIDE.Length]];
                            case State.Still:
                                return self.ObjectDesc.Textures[STILL[0]];
                        }
                        break;
                    case Direction.Down:
                        switch (animState)
                        {
                            case State.Shooting:
                                return self.ObjectDesc.Textures[SHOOTING_DOWN[shootStep % SHOOTING_DOWN.Length]];
                            case State.Moving:
                                return self.ObjectDesc.Textures[MOVING_DOWN[moveStep % MOVING_DOWN.Length]];
                            case State.Still:
                                return self.ObjectDesc.Textures[STILL[1]];
                        }
                        break;
                    case Direction.Up:
                        switch (animState)
                        {
                            case State.Shooting:
                                return self.ObjectDesc.Textures[SHOOTING_UP[shootStep % SHOOTING_UP.Length]];
                            case State.Moving:
                                return self.ObjectDesc.Textures[MOVING_UP[moveStep % MOVING_UP.Length]];
                            case State.Still:
                                return self.ObjectDesc.Textures[STILL[2]];
                        }
                        break;
                }
                break;
        }
        // Reached only if no case above returned.
        return self.ObjectDesc.Textures[STILL[0]];
    }

    Direction AdjustFacing()
    {
        // Rotation 135 to 225 mirrors each direction, 45 to 135 and 225 to 315 turn it a quarter,
        // anything else leaves it unchanged; 135 and 225 fall in the mirror branch, and at 90 Down
        // becomes Left.
        if (Map.Rotation >= 135 && Map.Rotation <= 225)
        {
            switch (facingBeforeZ)
            {
                case Direction.Down:
                    return Direction.Up;
                case Direction.Up:
                    return Direction.Down;
                case Direction.Left:
                    return Direction.Right;
                case Direction.Right:
                    return Direction.Left;
            }
        }
        else if (Map.Rotation >= 45 && Map.Rotation <= 135)
        {
            switch (facingBeforeZ)
            {
                case Direction.Down:
                    return Direction.Left;
                case Direction.Up:
                    return Direction.Right;
                case Direction.Left:
                    return Direction.Up;
                case Direction.Right:
                    return Direction.Down;
            }
        }
        else if (Map.Rotation >= 225 && Map.Rotation <= 315)
        {
            switch (facingBeforeZ)
            {
                case Direction.Down:
                    return Direction.Right;
                case Direction.Up:
                    return Direction.Left;
                case Direction.Left:
                    return Direction.Down;
                case Direction.Right:
                    return Direction.Up;
            }
        }

        return facingBeforeZ;
    }
}
