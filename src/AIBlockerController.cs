/*
 * Picks where the computer blocker places its gloves when a shot is taken in Shooting mode.
 * ShotTaken passes the shot point to flickStriker, which stores a random nearby point in
 * AIBlockPosition. BallIsLive later broadcasts whatever value was stored last.
 */
using UnityEngine;

public class AIBlockerController : BlockerController
{
    public int skill;
    public Vector3 AIBlockPosition;
    public float successfulBlockRadius = 1f; //1 inch
    public float missedBlockOffset = 1f;

    protected override void ShotTaken(MessageParams msg)
    {
        if (ruleController.getGameMode() == GameModes.Shooting)
        {
            Vector3 MoveToPoint = msg.GetParameter<Vector3>("SHOT_POSITION");
            flickStriker(MoveToPoint);
        }
        base.ShotTaken(msg);
    }

    protected override void BallIsLive(MessageParams msg)
    {
        if (ruleController.getGameMode() == GameModes.Shooting)
        {
            MessageParams parms = new MessageParams("GLOVES_PLACED");
            parms["GLOVES_POSITON"] = AIBlockPosition;
            MessengerService.Instance.PostMessage(parms, MessageMode.Immediate);
        }
        base.BallIsLive(msg);
    }

    public void flickStriker(Vector3 position)
    {
        if (ruleController.getGameMode() == GameModes.Blocking)
            return;

        float rangeOfRadious = successfulBlockRadius;

        // Ints from Random.Range exclude the upper bound, so selector runs 1..100 and skill works
        // as a percent chance to block. With skill 70, a selector of 85 misses and, with the
        // default values, lands in the ring from radius 2 to 3 instead of the disk of radius 1.
        int selector = UnityEngine.Random.Range(0, 100000)%100+1;
        
        float minRadius = 0;
        

        if (selector > skill)
        {
            minRadius = rangeOfRadious + missedBlockOffset;
            rangeOfRadious = minRadius + missedBlockOffset;
        }

        AIBlockPosition = CalculatePoint(position, rangeOfRadious, minRadius);
        
    }

    //Will calculate the new position acording to the given range and offsset, creating a donat shape
    private Vector3 CalculatePoint(Vector3 center, float range, float minRadius)
    {
        float randomAngle = UnityEngine.Random.Range(0f, 1f) * Mathf.PI * 2f;
        float randomRadious = -1f;

        while (randomRadious < minRadius)
        {
            // The square root spreads points evenly over the area. Draws under minRadius are
            // redrawn, and a minRadius of 0 always accepts the first draw.
            randomRadious = Mathf.Sqrt(UnityEngine.Random.Range(0f, 1f)) * range;
        }
        

        float x = center.x + randomRadious * Mathf.Cos(randomAngle);
        float y = center.y + randomRadious * Mathf.Sin(randomAngle);

        return new Vector3(x, y , center.z);
    }

    protected override void SetMoveToPosition(Vector3 position)
    {
        if (ruleController.getGameMode() == GameModes.Shooting)
        {
            base.SetMoveToPosition(position + gloveOffset);
        }
        else
        {
            base.SetMoveToPosition(position);
            }
    }
}
