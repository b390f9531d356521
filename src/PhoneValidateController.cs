// The phone validation screen's controller (the PhoneValidate scene): how it is opened.
using UnityEngine;

public class PhoneValidateController : MonoBehaviour
{
    public static bool isLoadedAdditiveType;
    public static bool getOTPDirectly;
    public static string phoneNumbers;
}
