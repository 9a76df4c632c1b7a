/// <summary>
/// Object kinds, numbered from 0 in declaration order, starting with Knopka.
/// </summary>
public enum EnumTypeOfObject
{
    Knopka,
    FirstCircle,
    Circle,
    Bomb,
    Laser,
    Freeze,
    SpeedCircle,
    SuperCircle,
    Reflector,
    Magnet,
    Gravitron,
    Ghost,
    ButtonLaser
}
