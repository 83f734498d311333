using System;

namespace Obtanix
{
/// <summary>
/// 初期化処理の遅延パターンを提供するシングルトンクラスの基底クラス。
/// このクラスを継承して具象型を作成してください。
/// </summary>
/// <typeparam name="T">シングルトンクラスの型</typeparam>
/// <typeparam name="TArg">初期化データの型</typeparam>
public abstract class InitializableSingletonBehaviour<T, TArg> : SingletonBehaviour<T>
    where T : InitializableSingletonBehaviour<T, TArg>
{
    /// <summary>
    /// <see cref="Initialize"/>のオーバーライド用メソッド。
    /// </summary>
    /// <param name="arg">初期化データ</param>
    protected abstract void InitializeWithArgument(TArg arg);
    
    protected InitializableSingletonBehaviour()
    {
    }

    /// <summary>
    /// <see cref="IsInitialized"/>が<c>true</c>のときはインスタンスを、
    /// <see cref="IsInitialized"/>が<c>false</c>のときは<see cref="InvalidOperationException"/>をスローします。
    /// </summary>
    public static T Instance
    {
        get
        {
            if (!IsInitialized) throw new InvalidOperationException();
            return InternalInstance;
        }
    }

    /// <summary>
    /// このクラスのインスタンスの初期化が完了しているならば<c>true</c>を、
    /// そうでなければ<c>false</c>を取得します。
    /// </summary>
    public static bool IsInitialized
    {
        // Reads the instance directly, so it depends on an instance existing.
        get { return InternalInstance.isInitialized; }
    }
    
    /// <summary>
    /// このクラスのインスタンスの初期化を行います。
    /// オーバーライドした<see cref="InitializeWithArgument"/>がよび出されます。。
    /// <see cref="Initialize"/>が呼び出された後、<see cref="InitializeWithArgument"/>内の処理が動作を開始します。
    /// 既に初期化処理が完了しているならば<see cref="InvalidOperationException"/>をスローします。
    /// </summary>
    public static void Initialize(TArg arg)
    {
        var instance = InternalInstance;
        // A second call throws.
        if (instance.isInitialized) throw new InvalidOperationException();

        instance.InitializeWithArgument(arg);
        // Set only after InitializeWithArgument returns, so if that throws, the instance stays
        // uninitialized and Initialize can be retried.
        instance.isInitialized = true;
    }
    
    
    private bool isInitialized;
}
}
