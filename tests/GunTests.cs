/*
 * Drives the firing-range scene through scripted input frames and checks the gun. It covers shot
 * cadence with the gunshot sound, the velocity each bullet takes from the moving gun, emptying and
 * refilling the clip with and without autoReload, and how a reused pooled bullet is placed and
 * aimed when world ballistic data is on. Each test builds a fresh range and reads state back from
 * the gun and its bullet pool.
 */
using TrueBullet;
using UnityEngine;
using Xunit;

public class GunTests
{
    [Fact]
    public void Fire1HeldFiresEveryCycleWithTheGunSoundAndBulletsTakeTheGunVelocity()
    {
        Gun_True gun = Play.Range().GetComponent<Gun_True>();
        // Thirty frames of walking come before the trigger is held, so the gun is already moving
        // at about 10 along z when the bullets are fired.
        string printed = Play.Run("30: Vertical=1", "20: Vertical=1 Fire1");
        // 0.4 s held at a 0.15 s cycle: shots at 0, 0.16 and 0.32 s.
        Assert.Equal(3, Play.Count(printed, "sound gunshot volume 0.5 on audioPosition"));
        Assert.InRange(gun.bullets[15].GetComponent<Bullet_True>().gunVelocity.z, 9.5f, 10.5f);
        // Paused, a shot takes the last estimate.
        Time.timeScale = 0;
        Play.Run("", "Fire1");
        Assert.InRange(gun.bullets[12].GetComponent<Bullet_True>().gunVelocity.z, 9.5f, 10.5f);
    }

    [Fact]
    public void AnEmptyClipRefillsItselfWithAutoReloadElseTheShotIsHeldAndRRefills()
    {
        Gun_True gun = Play.Range().GetComponent<Gun_True>();
        gun.bulletClipSize = 2;
        gun.autoReload = false;
        Assert.Equal(2, Play.Count(Play.Run("Fire1", "", "Fire1", "", "Fire1"), "sound gunshot"));
        // The third press finds the clip empty and, without autoReload, is held; the counter reads
        // -1 in that state.
        Assert.Equal(-1, gun.bulletsCounter);
        Assert.Equal(1, Play.Count(Play.Run("R", "Fire1"), "sound gunshot"));
        Assert.Equal(0, gun.bulletsCounter);
        gun.autoReload = true;
        // With autoReload the empty clip refills itself, so both presses fire and the counter ends
        // at 0 again.
        Assert.Equal(2, Play.Count(Play.Run("", "Fire1", "", "Fire1"), "sound gunshot"));
        Assert.Equal(0, gun.bulletsCounter);
    }

    [Fact]
    public void WorldBallisticDataFiresEveryBulletOfARefilledClipFromTheGunAimedByTheOffsets()
    {
        GameObject main = Play.Range();
        Gun_True gun = main.GetComponent<Gun_True>();
        gun.bulletClipSize = 2;
        gun.upAim = 0.01f;
        gun.rightAim = 0.005f;
        Host.Set(gun, "worldBallisticData", true);
        // Pitched down; the third shot reuses the first bullet, still in flight.
        Play.Run("Mouse_Y=-30 Fire1", "", "Fire1", "", "Fire1");
        Transform reused = gun.bullets[1];
        Assert.Equal(main.transform.position, reused.position);
        // The offsets go along unit axes square to forward and gravity.
        Vector3 forward = main.transform.forward, right = Vector3.Cross(forward, Environment_True.gravity_s).normalized, up = Vector3.Cross(forward, right);
        Assert.True(forward.y < -0.3f);
        // Unity's Vector3 == compares within a small tolerance, so float rounding in the
        // normalised sum does not fail this check.
        Assert.True((forward + 0.01f * up + 0.005f * right).normalized == reused.forward);
        Bullet_True bullet = reused.GetComponent<Bullet_True>();
        Assert.True(right == bullet.aimRight_Hat && up == bullet.aimUp_Hat);
    }
}
