/// <summary>
/// Shared enums for ammo, damage, speed, attachments, weapons, fire modes and equipment. Whether a
/// hit explodes is decided by AmmoData.explosionRadius, not by AmmoType, as Projectile and
/// Scene.Ammo show.
/// </summary>
public enum AmmoType { Bullet, Rocket, Grenade }

public enum DamageType { Random, Low, High }

public enum SpeedType { Charge, Random, Low, High }

public enum AttachmentType { Flashlight, LaserSight, Silencer }

public enum WeaponType { Projectile, Raycast }

/// <summary>
/// Auto keeps firing while the trigger is held.
/// </summary>
public enum FireMode { Single, Burst, Auto }

public enum Directions { Right, Left, Up, Down, Forward, Back }

public enum SoundType { Play, PlayAtLocation, PlayOneShot }

public enum WeaponState { Idle, Shooting, Reloading, Empty }

public enum EquipmentSlot { Head, Chest, Legs, Weapon, Shield, Feet }

public enum MeshBlendShape { Torso, Arms, Legs }
