/*
 * Declares the shared enumerations for competencies, 3D and 2D figure kinds, sizes, edge counts,
 * inventory item kinds, difficulty levels, rewards and 2D answer states.
 */
using UnityEngine;

public enum Competencies { Identification, Symmetry, Angles, AreaPerimeter}
public enum Figures3D { Cub, PiramideQuadrada, Tetraedre }
public enum Figures2D { Square, Rectangle, Rhombus, Trapezium, EquilateralTriangle, IsoscelesTriangle, RectangleTriangle, ScaleneTriangle, RegularPentagon, IrregularPentagon, Circle, Cross, Heart, Spiral, Star, teacup, None };
public enum Size { VerySmall, Small, Medium, Big, VeryBig }
/// <summary>
/// Members start at Three, so each underlying int is the edge count minus three, and NoInt has the
/// value 10.
/// </summary>
public enum NumOfEdges { Three, Four, Five, Six, Seven, Eight, Nine, Ten, Eleven, Twelve, NoInt }
public enum InventoryItemType { type2D, type3D, coin, typeMulti3D }
public enum Level { VeryEasy, Easy, Medium, Difficult, VeryDifficult }
public enum RewardType { Square, Triangle, Pentagon, TriangularPrism, PentagonalPrism, Cube, Pyramide, Octahedron, Tetrahedron, Coin, NoRewardType, SimpleHouse, Fountain, CatalanArch }
public enum State2D { Correct, IncorrectNoTime, IncorrectWithTime }
