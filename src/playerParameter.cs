/// <summary>
/// Static player health, energy and gauge, along with the second-set part, weapon and colour codes.
/// </summary>
public static class playerParameter
{
    public static float _currentOrGage, _currentEnergy, _maxEnergy;
    public static int _acvBreakCount, _currentHealth, _maxHealth;
    public static string _partsCodeMain2, _partsCodeSub2, _wepLCodeMain2, _wepLCodeSub2, _wepRCodeMain2, _wepRCodeSub2, _colorMain, _colorSub;
}
