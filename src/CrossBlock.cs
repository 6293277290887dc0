// Two crossed quads (plants): rays hit it, but it does not block movement or light.
public class CrossBlock : Block
{
}
