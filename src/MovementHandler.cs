/*
 * Moves the local player's game object each frame from input. It advances in steps of 0.05 units
 * and checks each step against map passability. It then copies the resulting transform position
 * back into the player's rendered position, applies rotation input to the player and the map, and
 * sends throttled move packets. The constructor resets rotation to zero and tells the map. Tick is
 * the per-frame entry point and returns the moved transform. TryTranslate is the shared
 * move-then-undo step used by both axis loops.
 */
using System;
using UnityEngine;

internal class MovementHandler
{
    private const int ROTATE_SPEED = 150;
    private readonly Player self;
    private DateTime lastMovementPacket;

    internal MovementHandler(Player self)
    {
        this.self = self;
        self.Child.transform.Rotate(self.Child.transform.forward,0f);
        self.Manager.Map.OnCameraRotate(0);
    }
    
    /// <summary>
    /// The transform is first snapped to RenderedPosition, so for this frame the transform is the
    /// working copy that TryTranslate moves and checks. Returns null when there is no player.
    /// </summary>
    internal UnityEngine.Transform Tick()
    {
        if (self == null)
            return null;
        
        self.Child.transform.position = self.RenderedPosition;
        float speed = StatUtils.GetSpeed(self);
        // Diagonal input divides speed by 1.5 on each axis, so 6 becomes 4. The result is then
        // scaled by the speed factor of the tile under the player.
        if (Input.GetAxisRaw("Horizontal") != 0 && Input.GetAxisRaw("Vertical") != 0)
            speed /= 1.5f;
        speed *= self.Manager.Map.GetTile(self.RenderedPosition).Speed;
        
        if (InputHandler.GetHorizontalMovement() != 0)
        {
            var distance = InputHandler.GetHorizontalMovement() * speed * Time.deltaTime;
            float multi = distance > 0 ? 1 : -1;
            distance = Math.Abs(distance);
            // Walks the distance in 0.05 steps and stops at the first blocked one. For 0.13 it
            // takes two steps, leaving 0.03, and the remainder is still tried on the next line
            // even after a break.
            while (distance > 0.05f)
            {
                distance -= 0.05f;
                if(!TryTranslate(new Vector2(0.05f*multi, 0)))
                    break;
            }
            TryTranslate(new Vector2(multi*distance, 0));
        }
        
        if (InputHandler.GetVerticalMovement() != 0)
        {
            var distance = InputHandler.GetVerticalMovement() * speed * Time.deltaTime;
            float multi = distance > 0 ? 1 : -1;
            distance = Math.Abs(distance);
            while (distance > 0.05f)
            {
                distance -= 0.05f;
                if(!TryTranslate(new Vector2(0, 0.05f*multi)))
                    break;
            }
            TryTranslate(new Vector2(0, multi*distance));
        }

        
        // Copies the moved transform back only when it changed, and re-sorts because the sorting
        // order depends on position.
        if (self.RenderedPosition.X != self.Child.transform.position.x ||
            self.RenderedPosition.Y != self.Child.transform.position.y)
        {
            self.RenderedPosition.X = self.Child.transform.position.x;
            self.RenderedPosition.Y = self.Child.transform.position.y;
            self.CalculateSortingOrder();
        }
        
        // A non-zero angle rotates the player and passes the new z euler angle to the map as the
        // camera rotation.
        float angle = UpdateRotation();
        if (angle != 0)
        {
            self.Child.transform.Rotate(self.Child.transform.forward, angle);
            self.Manager.Map.OnCameraRotate(self.Child.transform.eulerAngles.z);
        }
        
        // At most one Move packet every 50 ms, and only when the position differs from the last
        // one sent.
        if(lastMovementPacket.AddMilliseconds(50) < DateTime.Now && !self.LastPacket.Equals(self.RenderedPosition))
        {
            self.LastPacket= self.RenderedPosition;
            lastMovementPacket = DateTime.Now;
            CameraScript.CurrentNetwork.SendMessage(new Networking.Move{Position = self.RenderedPosition});
        }

        return self.Child.transform;
    }

    /// <summary>
    /// Moves first, then tests passability at the new spot with a 0.25 radius. If the test fails,
    /// it undoes the move and returns false, leaving the transform where it started.
    /// </summary>
    private bool TryTranslate(Vector2 dir)
    {
        self.Child.transform.Translate(dir);
        
        if (self.Manager.Map.Passable(new Position(self.Child.transform.position.x, self.Child.transform.position.y), 0.25f))
            return true;
        
        self.Child.transform.Translate(-dir);
        return false;
    }

    internal void ResetRotation()
    {
        GameObjectUtils.SetRotation(self.Child, 0);
        self.Manager.Map.OnCameraRotate(0);
    }
    
    private void PushDirection(float distance, string direction)
    {
        for (float offset = 0.05f; offset < 0.4f; offset += 0.05f)
        {
            float off1 = direction == "Horizontal" ? distance * (0.4f - offset) : distance * offset;
            float off2 = direction == "Horizontal" ? distance * offset : distance * (0.4f - offset);
            if (TryTranslate(new Vector2(off1, off2)))
                break;

            if (TryTranslate(new Vector2(direction == "Horizontal" ? off1 : -off1, direction == "Horizontal"? -off2 : off2)))
                break; 
        }
    }
    
    /// <summary>
    /// Degrees to rotate this frame: 150 per second times frame time times the input direction, so
    /// at 60 fps that is 2.5 per frame.
    /// </summary>
    private float UpdateRotation()
    {
        return ROTATE_SPEED *  Time.deltaTime * InputHandler.GetRotationDirection();
    }
}
