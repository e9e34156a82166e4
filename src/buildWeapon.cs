//  武器も機体と同じくパーツコードから組み直す
public class buildWeapon : buildMachine { }
