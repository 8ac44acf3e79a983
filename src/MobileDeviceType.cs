/// <summary>
/// Two mobile platforms; iOS is zero and thus the default value.
/// </summary>
public enum MobileDeviceType {
  iOS,
  Android,
}
